using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Table of the feedback suppressor points of one channel (number, mode, frequency, gain, Q);
    /// the selected row is the active point.
    /// </summary>
    public class FBSTableCtrl : UserControl, IActiveEQObject
    {
        private ListView m_lvTable;
        private ObservableCollection<FBSTableInfo> m_collection;

        public FBSTableCtrl()
        {
            GridView gv = new GridView();
            AddColumn(gv, "No.", "PointNoText");
            AddColumn(gv, "Mode", "ModeText");
            AddColumn(gv, "Freq", "FreqText");
            AddColumn(gv, "Gain", "GainText");
            AddColumn(gv, "Q", "QText");
            m_lvTable = new ListView();
            m_lvTable.View = gv;
            m_lvTable.SelectionChanged += new SelectionChangedEventHandler(m_lvTable_SelectionChanged);
            Content = m_lvTable;
            // Keeps the selected row in step with ActivePoint when its binding updates the target.
            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(FBSTableCtrl_TargetUpdated);
        }

        private static void AddColumn(GridView gv, string sHeader, string sPath)
        {
            GridViewColumn column = new GridViewColumn();
            column.Header = sHeader;
            column.DisplayMemberBinding = new Binding(sPath);
            gv.Columns.Add(column);
        }

        public EQPointObj ActivePoint
        {
            // Stored in the dependency property owned by ActiveEQObject, so a binding can drive
            // it.
            get { return GetValue(ActiveEQObject.ActivePointProperty) as EQPointObj; }
            set { SetValue(ActiveEQObject.ActivePointProperty, value); }
        }

        public void Attach(FBSChnlObj eqChnlData)
        {
            m_collection = new ObservableCollection<FBSTableInfo>();
            // Numbers follow position in EQPointList: skipped non-FBS points still use up a
            // number, so with the second point skipped the third shows as 3.
            int nPointNo = 1;
            foreach (EQPointObj eqPoint in eqChnlData.EQPointList)
            {
                FBSPointObj fbsPoint = eqPoint as FBSPointObj;
                if (fbsPoint != null)
                {
                    m_collection.Add(new FBSTableInfo(nPointNo, fbsPoint));
                }
                nPointNo++;
            }
            m_lvTable.ItemsSource = m_collection;
        }

        public void Detach()
        {
            if (m_collection != null)
            {
                // The handler is removed before ItemsSource is cleared so clearing the list does
                // not reach it.
                m_lvTable.SelectionChanged -= new SelectionChangedEventHandler(m_lvTable_SelectionChanged);
                m_lvTable.ItemsSource = null;
                foreach (FBSTableInfo info in m_collection)
                {
                    info.Detach();
                }
                // Null marks the table as detached; TargetUpdated then does nothing and a second
                // Detach returns at once.
                m_collection = null;
            }
        }

        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            eqObject.Bind(this);
        }

        private void FBSTableCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                if (e.Property == ActiveEQObject.ActivePointProperty && m_collection != null)
                {
                    foreach (FBSTableInfo info in m_collection)
                    {
                        // Rows are matched by reference; the first match is selected.
                        if (info.EQPoint == ActivePoint)
                        {
                            // This raises SelectionChanged, which sets ActivePoint to the same
                            // point again.
                            m_lvTable.SelectedItem = info;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_lvTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A pure deselection leaves ActivePoint unchanged.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            FBSTableInfo item = e.AddedItems[0] as FBSTableInfo;
            if (item != null)
            {
                ActivePoint = item.EQPoint;
            }
        }
    }
}
