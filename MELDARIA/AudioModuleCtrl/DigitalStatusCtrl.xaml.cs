/*
 * Displays the name, status, sample-rate and pre-emphasis text for one connector of an audio
 * module, and draws a highlight frame when it is active. The constructor fixes the connector
 * offset, and BindObject uses it both to pick the name object and to look up the status record by
 * unit ID and physical number. SetActiveExpression only changes the frame stroke, so it does not
 * depend on binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELDARIA.AudioModuleCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.AudioModuleCtrl
{
  /// <summary>
  /// Interaction logic for DigitalStatusCtrl.xaml
  /// </summary>
  public partial class DigitalStatusCtrl : UserControl, IBindAudioModuleObject, ISetActiveExpression
  {
    #region Public Constructors

    /// <summary>
    /// 建構元
    /// </summary>
    public DigitalStatusCtrl(int nOffset)
    {
      try
      {
        InitializeComponent();
        ConnectorOffset = nOffset;
      }
      catch (Exception ex)
      {
        // The error is logged before it is rethrown, so a failed XAML load is both recorded and
        // reported to the caller.
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }

    #endregion Public Constructors

    #region Public Properties

    /// <summary>
    /// 取得目前使用的 AudioModule Object
    /// </summary>
    public AudioModuleObj ActiveObject { get; private set; }

    /// <summary>
    /// 取得自己的 Offset
    /// </summary>
    public int ConnectorOffset { get; private set; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// 綁定 AudioModule Object
    /// </summary>
    public void BindObject(AudioModuleObj objAudioModule)
    {
      ActiveObject = objAudioModule;

      //--- Name --------
      m_lblName.SetBinding(TextBlock.TextProperty, "Name");
      // Only offsets 0 and 1 select a name object; any other offset leaves the name label's
      // DataContext unassigned here.
      switch (ConnectorOffset)
      {
        case 0:
          m_lblName.DataContext = ActiveObject.NameObj1;
          break;
        case 1:
          m_lblName.DataContext = ActiveObject.NameObj2;
          break;
      }

      //--- 綁定 ModuleStatusObj ------
      ModuleStatusObj objStatus = DataDynamic.GetDB(ActiveObject.UnitID).GetModuleStatusObj(objAudioModule.PhysicalNumber, ConnectorOffset);
      // If no status record exists for this module and offset, the status, Fs and pre-emphasis
      // text blocks and the border get no new data here.
      if (objStatus != null)
      {
        //--- Status ------
        m_txtStatus.SetBinding(TextBlock.TextProperty, "StatusText");
        m_txtStatus.DataContext = objStatus;

        //--- Fs ------
        m_txtFs.SetBinding(TextBlock.TextProperty, "FSText");
        m_txtFs.DataContext = objStatus;

        //--- Pre-Emphasis ------
        m_txtPreEmphasis.SetBinding(TextBlock.TextProperty, "EmphasisText");
        m_txtPreEmphasis.DataContext = objStatus;

        // The border only receives the status record as its DataContext; this method creates no
        // binding on it.
        m_bdStatus.DataContext = objStatus;
      }
    }

    /// <summary>
    /// 設定 ActiveExpression 是否啟用
    /// </summary>
    public void SetActiveExpression(bool bActive)
    {
      // Inactive uses a transparent stroke, so the frame is hidden but still takes up its space in
      // the layout.
      Brush _BrushFrame = bActive ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : Brushes.Transparent;
      m_rectFrame.Stroke = _BrushFrame;
    }

    #endregion Public Methods
  }
}
