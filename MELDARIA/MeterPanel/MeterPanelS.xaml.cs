/*
 * Shows a stereo pair as two meters with one name, channel label and area colour. BindObject
 * places the two objects on the left and right meters, swapping them when bRch is true, and hides
 * the meter area if either object is null.
 */
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// MeterPanelS.xaml の相互作用ロジック
    /// </summary>
    public partial class MeterPanelS
    {
        #region Property
        public LevelStatusObj ActiveLObject { get; private set; } // left Level
        public LevelStatusObj ActiveRObject { get; private set; } // right Level
        #endregion

        #region Constructor
        /// <summary>
        /// 初期化
        /// </summary>
        public MeterPanelS()
        {
            InitializeComponent();
        }
        #endregion

        #region Method
        public void BindObject(LevelStatusObj objLevelL, LevelStatusObj objLevelR, int nModulePos, bool bRch)
        {
            if (objLevelL != null && objLevelR != null)
            {
                // For example, with bRch true, objLevelR goes to the left meter and objLevelL to
                // the right.
                if (!bRch)
                {
                    ActiveLObject = objLevelL;
                    ActiveRObject = objLevelR;
                }
                else
                {
                    ActiveLObject = objLevelR;
                    ActiveRObject = objLevelL;
                }

                this.m_vbPanel.Visibility = Visibility.Visible;
                this.m_ctrlMeterL.BindParameter("Level", 96, 0);
                this.m_ctrlMeterL.DataContext = ActiveLObject;
                this.m_ctrlMeterR.BindParameter("Level", 96, 0);
                this.m_ctrlMeterR.DataContext = ActiveRObject;
                this.m_lblName.SetBinding(TextBlock.TextProperty, "Name");

                // Both branches pick objLevelL's NameObj, since with bRch true that object is
                // ActiveRObject.
                if (!bRch)
                {
                    m_lblName.DataContext = ActiveLObject.NameObj;
                }
                else
                {
                    m_lblName.DataContext = ActiveRObject.NameObj;
                }

                // The colour comes from whichever object landed on the left meter, which is
                // objLevelR when bRch is true.
                m_bdChannel.Background = ColorAttribute.GetAttribute(DataConst.GetRelationChArea(ActiveLObject.AreaInfo.LevelArea));
            }
            else
            {
                this.m_lblName.Text = "";
                this.m_vbPanel.Visibility = Visibility.Hidden;
            }

            // The module position label is set even when the meter area is hidden.
            m_txtChannel.Text = nModulePos.ToString();
        }
        #endregion Method
    }
}
