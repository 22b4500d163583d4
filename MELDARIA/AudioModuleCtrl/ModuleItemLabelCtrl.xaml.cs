/*
 * Shows one of two label layouts, digital or mic/line, for a module item. The constructor
 * collapses whichever grid does not match the flag, so only one layout stays visible and takes
 * space.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.AudioModuleCtrl
{
  /// <summary>
  /// Interaction logic for ModuleItemLabelCtrl.xaml
  /// </summary>
  public partial class ModuleItemLabelCtrl : UserControl
  {
    #region Public Constructors

    /// <summary>
    /// 建構元
    /// </summary>
    public ModuleItemLabelCtrl(bool bDigital)
    {
      try
      {
        InitializeComponent();

        //--- 設定顯示區域 ------
        if (bDigital)
        {
          SetUpDigitalLabel();
        }
        else
        {
          SetUpMicLineLabel();
        }
      }
      catch (Exception ex)
      {
        // The error is logged before it is rethrown to the caller.
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }

    /// <summary>
    /// Collapsing the mic/line grid leaves only the digital grid visible.
    /// </summary>
    private void SetUpDigitalLabel()
    {
      m_grdMicLine.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Collapsing the digital grid leaves only the mic/line grid visible.
    /// </summary>
    private void SetUpMicLineLabel()
    {
      m_grdDigital.Visibility = Visibility.Collapsed;
    }

    #endregion Public Constructors
  }
}
