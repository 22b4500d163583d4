/*
 * Holds one console's ID and its per-layer level-monitor managers. Initialize resets the console's
 * entries in unit 0's dynamic database and then creates four managers, one for each of Layer1 to
 * Layer4. Before that call the manager list is null. Close, Load and Save do nothing.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager
{
    public class LANVEMEXConsoleUnit : ID2KUnit
    {
        /// <summary>
        /// Null until Initialize; each later Initialize replaces it with a new list.
        /// </summary>
        private List<ConsoleLevelMonitorManager> m_lstConsoleLevelMonitorManager;

        /// <summary>
        /// Both constructors set this to 0, so the DataDynamic lookups below always use unit 0.
        /// </summary>
        protected UnitIDType UnitID { get; set; }

        /// <summary>
        /// Leaves ConsoleID at its default value.
        /// </summary>
        public LANVEMEXConsoleUnit()
        {
            this.UnitID = 0;
        }

        public LANVEMEXConsoleUnit(ConsoleIDType nConsoleID)
        {
            this.UnitID = 0;
            this.ConsoleID = nConsoleID;
        }

        public bool IsProcessor { get { return false; } }

        public ConsoleIDType ConsoleID { get; private set; }

        public List<ConsoleLevelMonitorManager> ConsoleLevelMonitorManagers
        {
            get
            {
                return this.m_lstConsoleLevelMonitorManager;
            }
        }

        public bool Initialize()
        {
            // Delete runs before Initialize, so calling Initialize again starts from fresh dynamic
            // data for this console.
            DataDynamic.GetDB(this.UnitID).Delete(this.ConsoleID);
            DataDynamic.GetDB(this.UnitID).Initialize(this.ConsoleID);

            this.m_lstConsoleLevelMonitorManager = new List<ConsoleLevelMonitorManager>();
            this.m_lstConsoleLevelMonitorManager.Add(new ConsoleLevelMonitorManager(this.ConsoleID, FaderLayer.Layer1));
            this.m_lstConsoleLevelMonitorManager.Add(new ConsoleLevelMonitorManager(this.ConsoleID, FaderLayer.Layer2));
            this.m_lstConsoleLevelMonitorManager.Add(new ConsoleLevelMonitorManager(this.ConsoleID, FaderLayer.Layer3));
            this.m_lstConsoleLevelMonitorManager.Add(new ConsoleLevelMonitorManager(this.ConsoleID, FaderLayer.Layer4));

            // Always returns true; failures can only come out as exceptions.
            return true;
        }

        public void Close()
        {
        }

        public void Load(System.IO.Stream ms, uint nFileVersion)
        {
        }

        public void Save(System.IO.Stream ms)
        {
        }
    }
}
