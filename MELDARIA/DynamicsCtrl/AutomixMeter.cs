/*
 * Draws an automix channel's level bar on the inherited meter and, in input mode, two horizontal
 * lines at the gate threshold minus and plus its hysteresis. Attach binds the GateThresh,
 * GateHysteresis and GateStatus properties of the attached objects to private dependency
 * properties. Each change callback hands off to an instance method that reads the values back from
 * ActiveObject or ActiveStatusObject. Bar heights and line positions share a scale running from
 * -60 to +20.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
  public class AutomixMeter : DynamicsMeter
  {
    ////////////////////////////////////////////////////////////////////////////
    //Dependency Property
    ////////////////////////////////////////////////////////////////////////////
    private static readonly DependencyProperty GateThreshProperty = DependencyProperty.Register(
      "GateThresh",typeof(int),typeof(AutomixMeter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAutomixValueChanged)));
    private static readonly DependencyProperty GateHysteresisProperty = DependencyProperty.Register(
      "GateHysteresis",typeof(int),typeof(AutomixMeter),
      new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAutomixValueChanged)));
    /// <summary>
    /// A status change redraws the bar, while the two gate properties redraw the threshold lines.
    /// </summary>
    private static readonly DependencyProperty GateStatusProperty = DependencyProperty.Register(
      "GateStatus",typeof(int),typeof(AutomixMeter),
      new FrameworkPropertyMetadata(new PropertyChangedCallback(OnGateStatusChanged)));
    ////////////////////////////////////////////////////////////////////////////

    protected Line m_line1;
    protected Line m_line2;

    public AutomixMeter()
    {
      try{
        // The lines exist only in input mode, and OnAutomixValueChanged checks the same mode
        // before touching them.
        if(InOutMode == INOUTMODE.IN){
          //add threshold lines
          m_line1 = new Line();
          m_line1.Stroke = Brushes.White;
          m_line1.StrokeThickness = 1.0;
          Children.Add(m_line1);
          m_line2 = new Line();
          m_line2.Stroke = Brushes.White;
          m_line2.StrokeThickness = 1.0;
          Children.Add(m_line2);
        }
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }
    ////////////////////////////////////////////////////////////////////////////
    //Public Properties
    ////////////////////////////////////////////////////////////////////////////
    public AutomixObj ActiveObject{ get; private set;}
    public GateStatusObj ActiveStatusObject{ get; private set;}
    ////////////////////////////////////////////////////////////////////////////

    private static void OnAutomixValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // A failed redraw is logged and swallowed, not passed back into the property system.
      try{
        AutomixMeter objChanged = d as AutomixMeter;
        if(objChanged != null){
          objChanged.OnAutomixValueChanged();
        }
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
      }
    }
    private static void OnGateStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      try{
        AutomixMeter objChanged = d as AutomixMeter;
        if(objChanged != null){
          objChanged.OnGateStatusChanged();
        }
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
      }
    }

    public void Attach(AutomixObj objParam, GateStatusObj objStatus)
    {
      // These are set before SetBinding because binding can fire the change callbacks at once, and
      // those callbacks read them.
      ActiveObject = objParam;
      ActiveStatusObject = objStatus;
      // The scale spans 80 units from -60 to +20, so a Height of 160 gives 2 pixels per unit.
      MeterLengthUnit = Height / (20 + Math.Abs(-60));
      
      Binding bindThresh = new Binding("GateThresh"){ Source = objParam };
      SetBinding(GateThreshProperty, bindThresh);
      Binding bindHysteresis = new Binding("GateHysteresis"){ Source = objParam };
      SetBinding(GateHysteresisProperty, bindHysteresis);
      Binding bindStatus = new Binding("GateStatus"){ Source = objStatus };
      SetBinding(GateStatusProperty, bindStatus);

      // This draws the bar immediately, since binding raises no callback when the bound value
      // equals the current one.
      OnGateStatusChanged();
    }
    
    public Point GetGraphPoint(double dX, double dY)
    {
      return DynamicsGraph.GetGraphPoint(dX, dY, -60, 20, -60, 20,
        new Rect(0, 0, ActualWidth, ActualHeight));
    }

    private void OnAutomixValueChanged()
    {
      if(InOutMode == INOUTMODE.IN){
        //threshold line
        Point ptThreshold = GetGraphPoint(0, ActiveObject.GateThresh - ActiveObject.GateHysteresis);
        m_line1.X1 = 0;
        m_line1.Y1 = ptThreshold.Y;
        m_line1.X2 = Width;
        m_line1.Y2 = ptThreshold.Y;

        Point ptThreshold2 = GetGraphPoint(0, ActiveObject.GateThresh + ActiveObject.GateHysteresis);
        // A negative Y would lie above the control's top edge, so the upper line is pinned at 0;
        // the lower line is not clamped.
        if(ptThreshold2.Y < 0){
          ptThreshold2.Y = 0;
        }
        m_line2.X1 = 0;
        m_line2.Y1 = ptThreshold2.Y;
        m_line2.X2 = Width;
        m_line2.Y2 = ptThreshold2.Y;
      }
    }
    private void OnGateStatusChanged()
    {
      if(InOutMode == INOUTMODE.IN){
        //power level
        DrawLevelMeter(GetLevelMeterHeight(ActiveStatusObject.PreRMSLevel));
      }
      else{
        //gain level
        DrawLevelMeter(GetLevelMeterHeight(ActiveStatusObject.PostRMSLevel));
      }
    }
    /// <summary>
    /// Splits a level into green (-60..0), yellow (0..17) and red (above 17) lengths, then converts
    /// them to pixels. For example, -20 gives 40/0/0, 10 gives 60/10/0 and 19 gives 60/17/2.
    /// </summary>
    protected override LevelMeterGYRHeight GetLevelMeterHeight(int nLevel)
    {
      int nGreenHeight;
      int nYellowHeight;
      int nRedHeight;

      if(nLevel < 0){
          nGreenHeight = nLevel + Math.Abs(-60);
          nYellowHeight = 0;
          nRedHeight = 0;
      }
      else if(nLevel < Math.Abs(20) - 3){
        nGreenHeight = Math.Abs(-60);
        nYellowHeight = nLevel;
        nRedHeight = 0;
      }
      else{
        nGreenHeight = Math.Abs(-60);
        nYellowHeight = Math.Abs(20) - 3;
        nRedHeight = nLevel - (Math.Abs(20) - 3);
      }

      LevelMeterGYRHeight lmGYR;
      lmGYR.dGreenHeight = nGreenHeight * MeterLengthUnit;
      lmGYR.dYellowHeight = nYellowHeight * MeterLengthUnit;
      lmGYR.dRedHeight = nRedHeight * MeterLengthUnit;
      return lmGYR;
    }

  }
}
