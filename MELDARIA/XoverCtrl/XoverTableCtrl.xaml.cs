/*
 * Lists crossover pairs in a ListView and keeps the selected row in step with the shared
 * active-point properties in both directions. Attach must come first: it builds the row collection
 * from the channel data and makes it the ItemsSource, which the TargetUpdated handler then
 * searches. Choosing a row writes its two points to ActivePoint and ActivePoint2. An ActivePoint
 * update that arrives through a binding selects the first row whose EQPoint1 matches. Detach
 * clears the list and releases the collection, and a second call does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using System.Collections.Generic;
using MELDARIA.WPFHelper;


namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Interaction logic for XoverTableCtrl.xaml
    /// </summary>
    public partial class XoverTableCtrl : UserControl, IActiveEQObject
    {
        /// <summary>
        /// Null until Attach, and null again after Detach.
        /// </summary>
        private XoverTableInfoCollection m_collection;

        public XoverTableCtrl()
        {
            try
            {
                InitializeComponent();
                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(XoverTableCtrl_TargetUpdated);
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
                throw exception;
            }
        }

        #region Active Point Member
        public EQPointObj ActivePoint
        {
            get { return GetValue(ActiveEQObject.ActivePointProperty) as EQPointObj; }
            set { SetValue(ActiveEQObject.ActivePointProperty, value); }
        }

        public EQPointObj ActivePoint2
        {
            get { return GetValue( ActiveXoverObject.ActivePoint2Property) as EQPointObj; }
            set { SetValue(ActiveXoverObject.ActivePoint2Property, value); }
        }
        #endregion

        private void XoverTableCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Only ActivePoint updates are handled, so a change to ActivePoint2 alone never
                // moves the selection.
                if (e.Property.Name == "ActivePoint")
                {
                    // If no row has this point as EQPoint1, the current selection is left
                    // unchanged.
                    foreach (XoverTableInfo xto in m_collection)
                    {
                        if (xto.EQPoint1 == ActivePoint)
                        {
                            m_lvEQTable.SelectedItem = xto;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        #region Control Event Handler
        private void m_lvEQTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the first added row is used, and an item of another type is ignored.
                XoverTableInfo xto = e.AddedItems[0] as XoverTableInfo;
                if (xto != null)
                {
                    // Unhooked while the two properties are written, so the ActivePoint change
                    // made here is not handled as an outside update that reselects a row; a new
                    // delegate instance removes the old one because delegates compare by target
                    // and method.
                    this.TargetUpdated -= new EventHandler<DataTransferEventArgs>(XoverTableCtrl_TargetUpdated);
                    ActivePoint = xto.EQPoint1;
                    ActivePoint2 = xto.EQPoint2;
                    this.TargetUpdated += new EventHandler<DataTransferEventArgs>(XoverTableCtrl_TargetUpdated);
                }
            }
            catch (System.Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }
        #endregion

        public void Attach(List<XoverChnlObj> lstEQChnlData)
        {
            m_collection = new XoverTableInfoCollection(lstEQChnlData);
            m_lvEQTable.ItemsSource = m_collection;
        }

        public void Detach()
        {
            if (m_collection != null)
            {
                // SelectionChanged is unhooked while ItemsSource is cleared, so emptying the list
                // does not push a selection. It is hooked again afterwards.
                m_lvEQTable.SelectionChanged -= new SelectionChangedEventHandler(m_lvEQTable_SelectionChanged);
                m_lvEQTable.ItemsSource = null;
                m_lvEQTable.SelectionChanged += new SelectionChangedEventHandler(m_lvEQTable_SelectionChanged);
                // Releases the collection built by Attach; the field is then cleared so a later
                // Attach starts afresh.
                m_collection.Detach();
                m_collection = null;
            }
        }

        #region ActiveEQChnlObject Methods
        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            eqObject.Bind(this);
        }
        #endregion
    }
}
