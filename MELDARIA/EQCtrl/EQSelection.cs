using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Row of buttons, one per EQ point of the channel; the checked one is the active point, and
    /// checking another makes that point active in every bound view.
    /// </summary>
    public class EQSelection : UserControl, IActiveEQObject
    {
        private StackPanel m_panel;

        public EQSelection()
        {
            m_panel = new StackPanel();
            m_panel.Orientation = Orientation.Horizontal;
            Content = m_panel;
            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(EQSelection_TargetUpdated);
        }

        public EQPointObj ActivePoint
        {
            get { return GetValue(ActiveEQObject.ActivePointProperty) as EQPointObj; }
            set { SetValue(ActiveEQObject.ActivePointProperty, value); }
        }

        public void Attach(EQChnlObj eqChnlData)
        {
            Detach();
            int nNo = 1;
            foreach (EQPointObj eqPoint in eqChnlData.EQPointList)
            {
                ToggleButton btn = new ToggleButton();
                btn.Content = nNo.ToString();
                btn.Tag = eqPoint;
                btn.MinWidth = 24;
                btn.Click += new RoutedEventHandler(btn_Click);
                btn.MouseRightButtonDown += new MouseButtonEventHandler(btn_MouseRightButtonDown);
                m_panel.Children.Add(btn);
                nNo++;
            }
        }

        public void Detach()
        {
            m_panel.Children.Clear();
        }

        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            eqObject.Bind(this);
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn != null)
            {
                ActivePoint = btn.Tag as EQPointObj;
                UpdateChecked();
            }
        }

        /// <summary>
        /// As on EQPoint, a right press drags the button's point object; dropped on the EQ window,
        /// it opens the menu of filter types there. A Through band has no visible point, so this is
        /// its way to a type.
        /// </summary>
        private void btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            EQPointObj eqPoint = (btn != null) ? btn.Tag as EQPointObj : null;
            if (eqPoint != null && eqPoint.IsEnableEdit())
            {
                e.Handled = true;
                DragDrop.DoDragDrop(btn, new DataObject(typeof(EQPointObj), eqPoint), DragDropEffects.Copy);
            }
        }

        private void EQSelection_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (e.Property == ActiveEQObject.ActivePointProperty)
            {
                UpdateChecked();
            }
        }

        private void UpdateChecked()
        {
            foreach (ToggleButton btn in m_panel.Children)
            {
                btn.IsChecked = (btn.Tag == ActivePoint);
            }
        }
    }
}
