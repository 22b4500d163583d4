/*
 * Shows one mono level meter with its channel number, name and area colour, and can frame itself
 * as the active meter. One BindObject overload binds the channel number to the object's NameObj.
 * The other takes a module position, shows it as the label, and hides the meter when no object is
 * given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// MeterPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class MeterPanel : ISetActiveExpression
    {
        #region Property
        public LevelStatusObj ActiveObject { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// 初期化
        /// </summary>
        public MeterPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Method
        public void BindObject(LevelStatusObj objLevel)
        {
            ActiveObject = objLevel;
            // The meter takes the object's Level property on a 0 to 96 scale.
            m_ctrlMeter.BindParameter("Level", 96, 0);
            m_ctrlMeter.DataContext = objLevel;

            // Channel number and name both bind against NameObj, not against the level object
            // itself.
            m_txtChannel.SetBinding(TextBlock.TextProperty, "ChannelAreaInfo.Channel");
            m_txtChannel.DataContext = objLevel.NameObj;
            m_lblName.SetBinding(TextBlock.TextProperty, "Name");
            m_lblName.DataContext = objLevel.NameObj;
            m_bdChannel.Background = ColorAttribute.GetAttribute(DataConst.GetRelationChArea(ActiveObject.AreaInfo.LevelArea));
        }
        #endregion

        #region ISetActiveExpression メンバ
        public void SetActiveExpression(bool bActive)
        {
            // Inactive meters keep both frames but with transparent strokes, so highlighting only
            // changes colours, never the layout.
            Brush colorStroke = bActive ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;
            Brush colorStrokeOuter = bActive ? Brushes.White : Brushes.Transparent;

            m_rectFrame.Stroke = colorStroke;
            m_rectOuterFrame.Stroke = colorStrokeOuter;
        }
        #endregion

        #region Method
        public void BindObject(LevelStatusObj objLevel, int nModulePos)
        {
            if (objLevel != null)
            {
                ActiveObject = objLevel;
                m_vbPanel.Visibility = Visibility.Visible;
                m_ctrlMeter.BindParameter("Level", 96, 0);
                m_ctrlMeter.DataContext = objLevel;
                m_lblName.SetBinding(TextBlock.TextProperty, "Name");
                m_lblName.DataContext = objLevel.NameObj;

                m_bdChannel.Background = ColorAttribute.GetAttribute(DataConst.GetRelationChArea(ActiveObject.AreaInfo.LevelArea));
            }
            else
            {
                m_lblName.Text = "";
                // Hidden, unlike Collapsed, keeps the empty slot's space so the strip stays
                // aligned; the module position label is still written below.
                m_vbPanel.Visibility = Visibility.Hidden;
            }

            m_txtChannel.Text = nModulePos.ToString();
        }
        #endregion Method
    }
}
