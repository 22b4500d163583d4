/*
 * Shows either the compressor grid or the leveler grid of a comp/leveler strip, using a display
 * mode that is fixed when the control is built. In SWITCH mode the choice follows the bound
 * object's TypeNo. BindObject stores the object and binds the TypeNo dependency property to it, so
 * TypeNo values arriving through that binding raise OnTypeChanged, which reruns
 * ShowOrHideControls. In ONLYCOMP and ONLYLEVELER modes the grid is fixed and the object's type
 * plays no part. The m_grdType grid is hidden for the MONOAMIX channel area, both in the
 * two-argument constructor and on each bind.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
    /// <summary>
    /// CompLevelerName.xaml の相互作用ロジック
    /// </summary>
    public partial class CompLevelerName : UserControl, IBindCompLevelerObject
    {
        /// <summary>
        /// Used where no mode is given: SWITCH makes the visible grid follow the bound object's
        /// TypeNo. ShowOrHideControls is not called here, so both grids keep their XAML visibility
        /// until BindObject runs or TypeNo changes.
        /// </summary>
        public CompLevelerName()
        {
            try
            {
                InitializeComponent();
                // 通常はScene データを持たないので、CTRLポップアップで呼ぶようにしておく
                DispMode = CompLevelerPanel.DISPMODE.SWITCH;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public CompLevelerName(CompLevelerPanel.DISPMODE nDispMode, CHAREA nChArea)
        {
            try
            {
                InitializeComponent();

                // MONOAMIX hides the type grid at once, before any object is bound.
                if (nChArea == CHAREA.MONOAMIX)
                {
                    this.m_grdType.Visibility = Visibility.Hidden;
                }


                DispMode = nDispMode;
                // No object is bound yet, so SWITCH leaves the grids untouched here, while
                // ONLYCOMP and ONLYLEVELER already set them.
                ShowOrHideControls();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Registers TypeNo with a change callback. A failure here is logged and not rethrown.
        /// </summary>
        static CompLevelerName()
        {
            try
            {
                FrameworkPropertyMetadata metadataType = new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTypeChanged));
                TypeNoProperty = DependencyProperty.Register("TypeNo", typeof(CompLevelerObj.CompLevelerTypeNo), typeof(CompLevelerName), metadataType);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public CompLevelerObj ActiveObject { get; private set; }

        #region 依存関係プロパティ

        public static readonly DependencyProperty TypeNoProperty;

        public CompLevelerObj.CompLevelerTypeNo TypeNo
        {
            get { return (CompLevelerObj.CompLevelerTypeNo)GetValue(TypeNoProperty); }
            set { SetValue(TypeNoProperty, value); }
        }

        public CompLevelerPanel.DISPMODE DispMode
        {
            get;
            private set;
        }
        #endregion

        #region プロパティ変更検知
        /// <summary>
        /// Visibility is then read from ActiveObject.TypeNo rather than from e.NewValue. Setting
        /// TypeNo directly while no object is bound therefore changes nothing in SWITCH mode.
        /// </summary>
        private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CompLevelerName ctrl = d as CompLevelerName;
            if (ctrl != null)
            {
                ctrl.ShowOrHideControls();
            }
        }
        #endregion

        #region IBindCompLevelerObject メンバー

        public void BindObject(CompLevelerObj objCompLeveler)
        {
            // ActiveObject must be stored before SetBinding, because the binding's first value can
            // already fire OnTypeChanged, which reads ActiveObject.
            this.ActiveObject = objCompLeveler;

            Binding typeBinding = new Binding("TypeNo");
            typeBinding.Source = this.ActiveObject;
            SetBinding(TypeNoProperty, typeBinding);
            // A null object leaves m_grdType as it was.
            if (objCompLeveler != null)
            {
                this.m_grdType.Visibility = objCompLeveler.ChArea == CHAREA.MONOAMIX ? Visibility.Hidden : Visibility.Visible;
            }

            ShowOrHideControls();
        }
        #endregion

        private void ShowOrHideControls()
        {
            CompLevelerObj leveler = this.ActiveObject;
            // SWITCH with no bound object changes nothing, and so does any mode not listed here.
            switch (this.DispMode)
            {
                case CompLevelerPanel.DISPMODE.SWITCH:
                    {
                        if (leveler != null)
                        {
                            if (leveler.TypeNo == CompLevelerObj.CompLevelerTypeNo.Comp)
                            {
                                m_grdComp.Visibility = Visibility.Visible;
                                m_grdLeveler.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                m_grdComp.Visibility = Visibility.Hidden;
                                m_grdLeveler.Visibility = Visibility.Visible;
                            }
                        }
                        break;
                    }
                case CompLevelerPanel.DISPMODE.ONLYCOMP:
                    {
                        m_grdComp.Visibility = Visibility.Visible;
                        m_grdLeveler.Visibility = Visibility.Hidden;
                        break;
                    }
                case CompLevelerPanel.DISPMODE.ONLYLEVELER:
                    {
                        m_grdComp.Visibility = Visibility.Hidden;
                        m_grdLeveler.Visibility = Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
