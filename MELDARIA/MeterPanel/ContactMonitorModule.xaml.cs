/*
 * Displays one contact's pin position, name and on/off state by data binding to a
 * ContactStatusObj.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MeterPanel
{
	public partial class ContactMonitorModule : IBindContactStatusObject
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public ContactMonitorModule()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public ContactStatusObj ActiveObject { get; private set; }

        #region IBindContactStatusObject メンバ
        /// <summary>
        /// The module's DataContext is the contact, so the pin number and the status fill bind to
        /// its properties, while the name text gets its own DataContext, the contact's NameObj, so
        /// "Name" is resolved there.
        /// </summary>
        public void BindObject(ContactStatusObj objContact)
        {
            ActiveObject = objContact;

            this.DataContext = ActiveObject;

            m_txtNo.SetBinding(TextBlock.TextProperty, "ContactAreaInfo.PinPos");

            m_txtInfo.SetBinding(TextBlock.TextProperty, "Name");
            m_txtInfo.DataContext = objContact.NameObj;

            ToolTip toolTip = new ToolTip();
            toolTip.SetBinding(System.Windows.Controls.ToolTip.ContentProperty, "Name");
            m_txtInfo.ToolTip = toolTip;

            Binding binding = new Binding("ContactStatus");
            // GateOnOffColorBrushConverter turns the ContactStatus value into the brush used to
            // fill the ellipse.
            binding.Converter = new GateOnOffColorBrushConverter();
            m_ellStatus.SetBinding(Shape.FillProperty, binding);
        }
        #endregion
    }
}
