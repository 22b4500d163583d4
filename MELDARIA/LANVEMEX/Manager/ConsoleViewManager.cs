/*
 * Owns the console monitor screen for one console unit. Attach stores the ConsoleManager, from
 * which ConsoleInfo and ConsoleID are derived. CreateView lazily builds a function control, a view
 * panel and the console view, binding each to the same console status object, and then composes
 * them. The three controls are cached across CreateView calls until DisposeViewControl clears
 * them, and Detach does that as well as dropping the manager. Setting dialogs are opened through
 * delegates handed to the controls, and a confirmed dialog marks the document as modified.
 */
namespace MELDARIA.LANVEMEX.Manager
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using MELDARIA.ConsoleMonitor;
    using MELDARIA.LANVEMEX.Data;
    using MELDARIA.SettingWindow;
    #endregion

    /// <summary>
    /// Console Monitor
    /// </summary>
    public sealed class ConsoleViewManager : MainViewManagerBase, IMainViewManager
    {
        /// <summary>
        /// Console Monitor UI
        /// </summary>
        private ConsoleView m_ConsoleView = null;

        /// <summary>
        /// Function key strip. CreateView builds it first and attaches it to the console view.
        /// </summary>
        private FunctionCtrl m_FunctionCtrl = null;

        /// <summary>
        /// Console View Panel
        /// </summary>
        private ConsoleViewPanel m_ConsoleViewPanel = null;

        /// <summary>
        /// ConsoleManager starts out null, so ConsoleID reads NONE until Attach is called.
        /// </summary>
        public ConsoleViewManager()
            : base()
        {
        }

        /// <summary>
        /// Console Manager
        /// </summary>
        public ConsoleManager ConsoleManager { get; private set; }

        /// <summary>
        /// ConsoleInfo
        /// </summary>
        public ConsoleInfo ConsoleInfo
        {
            get
            {
                if (ConsoleManager != null)
                {
                    // The as cast yields null when the unit info is not a ConsoleInfo, which makes
                    // ConsoleID fall back to NONE.
                    return ConsoleManager.LANVEMEXUnitInfo as ConsoleInfo; 
                }

                return null;
            }
        }

        /// <summary>
        /// Console ID
        /// </summary>
        public ConsoleIDType ConsoleID
        {
            get
            {
                if (ConsoleInfo != null)
                {
                    return ConsoleInfo.ConsoleID; 
                }

                return ConsoleIDType.NONE;
            }
        }

        /// <summary>
        /// Does nothing before CreateView, or after DisposeViewControl has cleared the view.
        /// </summary>
        public void Activate()
        {
            if (m_ConsoleView != null)
            {
                m_ConsoleView.Activate(); 
            }
        }

        public void Inactivate()
        {
            if (m_ConsoleView != null)
            {
                m_ConsoleView.Inactivate();
            }
        }

        #region Method of IMainViewManager Members

        public override void Attach(IUnitManager manUnit)
        {
            // Units that are not a ConsoleManager are ignored, and re-attaching the same manager
            // keeps the existing controls. A different manager first disposes the controls,
            // because they were built for the previous ConsoleID.
            if (manUnit is ConsoleManager && !manUnit.Equals(ConsoleManager))
            {
                Detach();

                ConsoleManager = manUnit as ConsoleManager;
            }
        }

        public override void Detach()
        {
            ConsoleManager = null;

            // Clears all three cached controls, so the next CreateView rebuilds them for the
            // current ConsoleID.
            DisposeViewControl();
        }

        #endregion

        #region Method of IViewManager

        public override void DisposeViewControl()
        {
            // Only the console view is disposed; the panel and the function control are just
            // dereferenced.
            if(m_ConsoleView!=null)
            {
                m_ConsoleView.Dispose();
                m_ConsoleView = null;
            }

            m_ConsoleViewPanel = null;

            m_FunctionCtrl = null;
        }

        public override ContentControl CreateView()
        {
            // Get Console View Status
            ConsoleStatusObj obj = DataDynamic.GetConsoleStatusObj(ConsoleID);

            // Each part is built only while its field is null, so repeated calls return the same
            // cached ConsoleView. The status object fetched above is used only by the parts built
            // during this call.
            if (m_FunctionCtrl == null)
            {
                // The delegate reads ConsoleID when it is invoked, not when it is created. It
                // returns whether the user confirmed the dialog.
                Func<bool> funcOpenFunctionKeySetting =
                    () =>
                    {
                        FunctionKeySettingCtrlWindow wnd
                            = new FunctionKeySettingCtrlWindow(ConsoleID,
                                MELDARIA.SettingWindow.Properties.Resources.FUNCTION_SETTING);

                        wnd.ShowDialog();
                        // Only a confirmed dialog marks the document as modified, so cancelling
                        // leaves the saved state unchanged.
                        if (wnd.DialogResult == true)
                        {
                            LANVEMEXDocument.GetDocument().IsModified = true;
                        }
                        return wnd.DialogResult.Value;
                    };
                // Initial FunctionCtrl
                m_FunctionCtrl = new MELDARIA.ConsoleMonitor.FunctionCtrl(
                    ConsoleID, funcOpenFunctionKeySetting);

                // Binds the function control's key-lock LED to the status object's KeyLockLEDOn
                // property.
                m_FunctionCtrl.BindKeyLockLEDOn("KeyLockLEDOn", obj);
            }

            if (m_ConsoleViewPanel == null)
            {
                Func<int, UnitIDType, bool> funcOpenSetting =
                    (int nTotalPos, UnitIDType nTargetUnitID)=> {
                        // Every processor unit in the document is entered as true in the map
                        // handed to the channel setting dialog.
                        Dictionary<UnitIDType, bool> data= new Dictionary<UnitIDType,bool>();
                        foreach (KeyValuePair<UnitIDType, D2KSPUnit> pair in LANVEMEXDocument.GetDocument().GetProcessors())
                        {
                            data[pair.Key] = true;
                        }
                        ConsoleChannelSettingWindow wnd
                            = new ConsoleChannelSettingWindow(ConsoleID, nTotalPos,nTargetUnitID,data);
                        wnd.ShowDialog();
                        if (wnd.DialogResult == true)
                        {
                            LANVEMEXDocument.GetDocument().IsModified = true;
                        }
                        return wnd.DialogResult.Value;
                    };

                // Initial ConsoleViewPanel
                m_ConsoleViewPanel =
                    new ConsoleViewPanel(ConsoleID, funcOpenSetting);
                // Binds the panel's fader layer to the status object's FaderLayer property.
                m_ConsoleViewPanel.BindFaderLayer("FaderLayer", obj);


            }

            if (m_ConsoleView == null)
            {
                // Initial Console View
                m_ConsoleView = new ConsoleView(ConsoleID);
                
                // The function control and panel must exist before they are attached; they are
                // created above in this same call whenever they are null.
                m_ConsoleView.AttachFunctionCtrl(m_FunctionCtrl);
                // Attach Console View Panel
                m_ConsoleView.AttachConsoleViewPanel(m_ConsoleViewPanel);

                m_ConsoleView.BindConsoleStatusObject(obj);
            }

            return m_ConsoleView;
        }

        #endregion
        /// <summary>
        /// Change Console Mode
        /// </summary>
        /// <param name="bSettingMode"></param>
        public void ChangeConsoleMode(bool bSettingMode)
        {
            // Requires CreateView to have run since the last DisposeViewControl, because all three
            // fields are dereferenced without null checks.
            m_ConsoleView.ChangeConsoleMode(bSettingMode);
            m_FunctionCtrl.ChangeConsoleMode(bSettingMode);
            m_ConsoleViewPanel.ChangeConsoleMode(bSettingMode);
        }

        public void RefreshConsole()
        {
            // Same precondition as ChangeConsoleMode: the panel must already have been built by
            // CreateView.
            m_ConsoleViewPanel.RefreshConsole();
        }

    }
}
