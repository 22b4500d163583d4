/*
 * Adds a second tracked EQ point object to the active-point object, so a crossover control can
 * follow two filter stages at once. Bind runs the base binding first. It then binds the element's
 * ActivePoint2Property two-way to ActivePoint2, whose setter raises the change notification that
 * keeps the element in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using MELDARIA.EQCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    #region ActiceObject

    public class ActiveXoverObject : ActiveEQObject
    {
        #region Dependency
        /// <summary>
        /// 選定的Xover EQPoint物件2
        /// </summary>
        public static readonly DependencyProperty ActivePoint2Property = DependencyProperty.Register("ActivePoint2", typeof(EQCtrl.Logic.EQPointObj), typeof(DependencyObject));

        EQPointObj m_eqActivePoint2 = null;
        #endregion

        #region CNTR/DSTR
        public ActiveXoverObject(FrameworkElement startElement)
            : base(startElement)
        {
        }
        #endregion

        #region Binding Dependency Property
        public EQPointObj ActivePoint2
        {
            get { return m_eqActivePoint2; }
            set
            {
                m_eqActivePoint2 = value;
                NotifyPropertyChange("ActivePoint2");//要寫這，資料綁定當資料「改變傳出」
            }
        }
        #endregion

        #region Method
        public override bool Bind(FrameworkElement fwkElement)
        {//XoverCtrl
            base.Bind(fwkElement);
            Binding b2 = new Binding("ActivePoint2");
            b2.Source = this;
            // Two-way mode lets a value set on the element flow back through the ActivePoint2
            // setter, which then notifies again.
            b2.Mode = BindingMode.TwoWay;
            b2.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(ActivePoint2Property, b2);
            return true;
        }
        #endregion
    }
    #endregion
}
