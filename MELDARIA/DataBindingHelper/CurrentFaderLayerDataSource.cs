/*
 * Exposes a bindable flag that tells whether one fader layer number equals the fader layer
 * DataDynamic reports for the selected console. The flag is worked out again on every read. The
 * instance raises PropertyChanged for IsCurrentFaderLayer when DataDynamic.FaderLayerChanged fires
 * or when a console unit is selected, so bound views read it again. CreateDataSource builds the
 * instances and keeps the latest one for each layer number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.WPFHelper;
using System.Windows;

namespace MELDARIA.DataBindingHelper
{
    /// <summary>
    /// 這個類別產生的物件是個簡單的 DataSource ，用來判斷某個指定的 DE-18 Fader Layer 是不是當前顯示在 Console Panel 上的 DE-18 Fader Layer 。
    /// 如果是的話，這個 DataSource 的 IsCurrentFaderLayer 會傳回 true ，不是的話，該屬性就會傳回 false 。
    /// </summary>
    public class CurrentFaderLayerDataSource : INotifyPropertyChanged
    {
        private int m_nFaderLayerNo;
        /// <summary>
        /// This is the console whose layer is compared. It keeps its type's default value until
        /// UnitViewPanel_SelectionChanged sets it from a selected unit that is not a processor.
        /// </summary>
        private ConsoleIDType m_nCurrentConsoleID;

        public event PropertyChangedEventHandler PropertyChanged;

        public CurrentFaderLayerDataSource(int nFaderLayerNo)
        {
            m_nFaderLayerNo = nFaderLayerNo;

            DataDynamic.FaderLayerChanged += new EventHandler(CurrentFaderLayerDataSource_FaderLayerChanged);
        }

        public bool IsCurrentFaderLayer
        {
            get
            {
                // Example: for an instance made for layer 2, this is true only while
                // DataDynamic.GetFaderLayer gives 2 for the stored console.
                if (DataDynamic.GetFaderLayer(m_nCurrentConsoleID) != m_nFaderLayerNo)
                    return false;

                return true;
            }
        }

        private void CurrentFaderLayerDataSource_FaderLayerChanged(object sender, EventArgs e)
        {
            // Exceptions thrown by subscribers are caught and dropped here, so they do not reach
            // the code that raised FaderLayerChanged.
            try
            {
                //發一個event/notification告訴它自己目前的狀態
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentFaderLayer"));
                }
            }
            catch (Exception)
            {
                //nothing to do here.
            }
        }

        /// <summary>
        /// Console UnitView Panel SelectionChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UnitViewPanel_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The unit is read from OriginalSource. If the source is not an IUnitManager, or
                // it is a processor unit, the stored console stays the same and no notification is
                // raised.
                IUnitManager unitMgr = e.OriginalSource as IUnitManager;

                if (unitMgr != null && !unitMgr.IsProcessor)
                {
                    m_nCurrentConsoleID = unitMgr.GetLANVEMEXConsoleUnit().ConsoleID;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentFaderLayer"));
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private static Dictionary<int, CurrentFaderLayerDataSource> m_dicDataSource = new Dictionary<int, CurrentFaderLayerDataSource>();

        public static CurrentFaderLayerDataSource CreateDataSource(int nFaderLayerNo)
        {
            // This replaces any earlier entry for the same layer number and returns the new
            // instance.
            m_dicDataSource[nFaderLayerNo] = new CurrentFaderLayerDataSource(nFaderLayerNo);
            return m_dicDataSource[nFaderLayerNo];
        }
    }
}
