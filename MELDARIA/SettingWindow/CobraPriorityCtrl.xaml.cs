using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// A control for Cobra conductor priority.
    /// </summary> 
    public partial class CobraPriorityCtrl : UserControl
    {
        #region Public Property

        /// <summary>
        /// Specify whether the control is in single mode or not.
        /// </summary>
        public bool SingleMode { get; private set; }

        /// <summary>
        /// Signal of whether to enable OK button.
        /// </summary>
        public bool EnableOK { get; private set; }

        /// <summary>
        /// Cobra Priority Result in Multi-Mode
        /// </summary>
        public Dictionary<UnitIDType, int> dicPriorityResult { get; private set; }

        /// <summary>
        /// Cobra Priority Result in Single-Mode
        /// </summary>
        public int PriorityResult { get; private set; }

        #endregion

        #region Public Event

        /// <summary>
        /// Event when cobra priority check is OK.
        /// </summary>
        public event RoutedEventHandler CobraPriorityCheckOk
        {
            add { AddHandler(CobraPriorityCheckOkEvent, value); }
            remove { RemoveHandler(CobraPriorityCheckOkEvent, value); }
        }
        /// <summary>
        /// CobraPriorityCheckOk Event
        /// </summary>
        public static readonly RoutedEvent CobraPriorityCheckOkEvent =
              EventManager.RegisterRoutedEvent("CobraPriorityCheckOk", RoutingStrategy.Bubble,
              typeof(RoutedEventHandler), typeof(CobraPriorityCtrl));

        #endregion

        #region Private Members 

        private Dictionary<UnitIDType, SingleValueData> m_dicPriorityValueData
            = new Dictionary<UnitIDType, SingleValueData>();
        private Dictionary<UnitIDType, SingleValueDataViewModel> m_dicPriorityValueDataViewModel
            = new Dictionary<UnitIDType, SingleValueDataViewModel>();

        #endregion

        #region Construct and Initialization

        /// <summary>
        /// Constructor - Cobra Priority Dialog
        /// </summary>
        public CobraPriorityCtrl(bool bEnabled)
        {
            // Any exception here is only logged, so the control can be left half built, with some
            // rows or labels missing, and still be shown.
            try
            {
                InitializeComponent();

                // set single mode
                this.SingleMode = false;

                // 1) Initialize dictionary for priority result
                this.dicPriorityResult = new Dictionary<UnitIDType, int>();

                // 2) Initialize and Add priority value control from data
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {                   
                    // Only units that pass the check in CreateValueCtrl get a row; the rest are
                    // skipped without a notice.
                    CreateValueCtrl(nUnitID);
                }

                // 3) Initialize resources
                InitResources(bEnabled);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Constructor - Cobra Priority Dialog (Single mode for RF special)
        /// </summary>
        public CobraPriorityCtrl(UnitIDType nUnitID, bool bEnabled)
        {
            try
            {
                InitializeComponent();

                // set single mode
                this.SingleMode = true;

                // 1) Initialize and Add priority value control from data
                CreateValueCtrl(nUnitID);

                // 2) Initialize resources
                InitResources(bEnabled);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void InitResources(bool bEnabled)
        {
            m_gbPriority.Header = Properties.Resources.CP_ConductorPriority;
            m_lblValue.Content = Properties.Resources.CP_Value;
            m_lblPriority.Content = Properties.Resources.CP_Priority;
            m_lblNever.Content = Properties.Resources.CP_NeverConduct;
            m_lblLowest.Content = Properties.Resources.CP_Lowest;
            m_lblDefault.Content = Properties.Resources.CP_Default;
            m_lblHighest.Content = Properties.Resources.CP_Highest;

            // Disabling the group box also disables every value control inside it. The tooltip
            // sits on the UserControl itself, so it can still show while the content is disabled.
            m_gbPriority.IsEnabled = bEnabled;
            if (!bEnabled)
            {
                ToolTip tp = new ToolTip();
                tp.Content = Properties.Resources.MES_ONLINE_DISABLE;
                this.ToolTip = tp;
            }
        }

        #endregion

        #region Private Method - Process IG/TX/RF Priority Value Control

        private void CreateValueCtrl(UnitIDType nUnitID)
        {
            // for CobraNet-capable units
            if (DataStatic.IsExistingUnitID(nUnitID) && 
                DataConfig.GetDB(nUnitID).IsUsingCobraNetModule())
            {
                // 1) Make SingleValueData
                int nPriority = DataStatic.GetDB(nUnitID).GetCobraPriority();
                // The data object is shared by the view model and the control. ProcessTextChanged
                // reads Value from this same instance, so edits made in the control appear here.
                this.m_dicPriorityValueData[nUnitID] =
                    new SingleValueData(GetRelationalSingleValueType(nUnitID), nPriority);

                // 2) Make SingleValueDataViewModel
                this.m_dicPriorityValueDataViewModel[nUnitID] =
                    new SingleValueDataViewModel(this.m_dicPriorityValueData[nUnitID]);

                // 3) Make SingleValueDataCtrl
                SingleValueDataCtrl ctrl = new SingleValueDataCtrl(
                    this.m_dicPriorityValueData[nUnitID], this.m_dicPriorityValueDataViewModel[nUnitID]);
                // Row labels use the D2000 style.
                ctrl.SetD2000LabelStyle();   // D2000 Style

                // Controls are added in the order of DataConst.UnitIDEnumeration(), so rows follow
                // that enumeration order.
                this.m_stackPriority.Children.Add(ctrl);
            }
        }
        /// <summary>
        /// Maps a unit ID to the SingleValueType that SingleValueData uses for that unit.
        /// </summary>
        private static SingleValueType GetRelationalSingleValueType(UnitIDType nUnitID)
        {
            switch (nUnitID)
            {
                case UnitIDType.ID1:
                    return SingleValueType.CobraConductorPriorityID1;

                case UnitIDType.ID2:
                    return SingleValueType.CobraConductorPriorityID2;

                case UnitIDType.ID3:
                    return SingleValueType.CobraConductorPriorityID3;

                case UnitIDType.ID4:
                    return SingleValueType.CobraConductorPriorityID4;
            }
            // Unit IDs without their own case fall back to the ID1 value type.
            return SingleValueType.CobraConductorPriorityID1;
        }

        #endregion

        #region General Event Handler

        private void ProcessTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // tx is not used later. Any TextBox change bubbling up to the grid triggers a full
                // recheck of all units.
                TextBox tx = e.OriginalSource as TextBox;

                bool bEnableOK = true;

                // check if each value data is enabled
                foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                {
                    // Only units that got a value control have a view model entry, so units that
                    // don't exist or lack the CobraNet module are skipped and never block OK.
                    if (this.m_dicPriorityValueDataViewModel.ContainsKey(nUnitID))
                    {
                        // when not enabled (e.g. not digit or not within range...)
                        if (!this.m_dicPriorityValueDataViewModel[nUnitID].EnableData)
                        {
                            bEnableOK = false;
                            // The first invalid value stops the loop, so results for units later
                            // in the enumeration keep their previous values until every entry is
                            // valid again.
                            break;
                        }
                        // set priority result data when no error occurs
                        else
                        {
                            if (this.SingleMode)
                            {
                                // In single mode only one view model exists, so this runs at most
                                // once per pass and PriorityResult holds that unit's value.
                                PriorityResult = Convert.ToInt32(this.m_dicPriorityValueData[nUnitID].Value);
                            }
                            else
                            {
                                // Results are written only while all earlier units are valid. A
                                // unit's entry appears here after the first valid text change, not
                                // at construction.
                                this.dicPriorityResult[nUnitID] =
                                    Convert.ToInt32(this.m_dicPriorityValueData[nUnitID].Value);
                            }
                        }
                    }
                }

                // The event is raised only when EnableOK flips, not on every keystroke, so the
                // hosting dialog must read EnableOK when handling it. EnableOK starts false, so
                // the first change that leaves all values valid raises it.
                if (this.EnableOK != bEnableOK)
                {
                    this.EnableOK = bEnableOK;
                    RaiseEvent(new RoutedEventArgs(CobraPriorityCheckOkEvent, this));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion
    }
}
