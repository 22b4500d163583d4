/*
 * Plots one channel's compressor or leveler transfer curve as output level against input level. It
 * also draws a copy of the curve raised by CompGain in compressor mode, and a marker at the knee.
 * The constructor binds six dependency properties by path to DataContext, and Attach makes the
 * channel object that DataContext. From then on, any change to the type, threshold, ratio, gain,
 * target or maximum gain redraws the whole curve from ActiveObject. Both lines are clipped to the
 * control's size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
  class CompLevelerGraph : DynamicsGraph
  {
    ////////////////////////////////////////////////////////////////////////////
    //Dependency Property
    ////////////////////////////////////////////////////////////////////////////
    private static readonly DependencyProperty TypeNoProperty = DependencyProperty.Register(
      "TypeNo",typeof(CompLevelerObj.CompLevelerTypeNo),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    private static readonly DependencyProperty CompThreshProperty = DependencyProperty.Register(
      "CompThresh",typeof(int),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    private static readonly DependencyProperty CompRatioProperty = DependencyProperty.Register(
      "CompRatio",typeof(int),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    private static readonly DependencyProperty CompGainProperty = DependencyProperty.Register(
      "CompGain",typeof(int),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    private static readonly DependencyProperty LevelerTargetLevelProperty = DependencyProperty.Register(
      "LevelerTargetLevel",typeof(int),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    private static readonly DependencyProperty LevelerMaxGainProperty = DependencyProperty.Register(
      "LevelerMaxGain",typeof(int),typeof(CompLevelerGraph), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCompValueChanged)));
    ////////////////////////////////////////////////////////////////////////////

    private DynamicsPoint m_point;
    private Path m_pathNonGain;
    private Path m_pathGain;

    public CompLevelerGraph()
    {
      try{
        //Thresh-Comp Ratio (or Target/Max-Gain)
        m_pathNonGain = new Path();
        m_pathNonGain.Stroke = Brushes.WhiteSmoke;
        m_pathNonGain.StrokeThickness = 1;
        m_pathNonGain.IsHitTestVisible = false;
        Children.Add(m_pathNonGain);
        //Thresh-Gain
        m_pathGain = new Path();
        m_pathGain.Stroke = Brushes.WhiteSmoke;
        m_pathGain.StrokeThickness = 1;
        m_pathGain.IsHitTestVisible = false;
        Children.Add(m_pathGain);

        //thresh point
        m_point = new DynamicsPoint();
        Children.Add(m_point.Shape);

        // The clips are rebuilt on every resize, so curve ends placed beyond the graph, such as
        // those at -80, are cut at the edges.
        SizeChanged += CompLevelerGraph_SizeChanged;

        //bind for points
        SetBinding(TypeNoProperty, "TypeNo");
        SetBinding(CompThreshProperty, "CompThresh");
        SetBinding(CompRatioProperty, "CompRatio");
        SetBinding(CompGainProperty, "CompGain");
        SetBinding(LevelerTargetLevelProperty, "LevelerTargetLevel");
        SetBinding(LevelerMaxGainProperty, "LevelerMaxGain");
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }

    public CompLevelerObj ActiveObject{ get; private set; }

    private void CompLevelerGraph_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      m_pathNonGain.Clip = new RectangleGeometry(new Rect(0, 0, Width, Height));
      m_pathGain.Clip = new RectangleGeometry(new Rect(0, 0, Width, Height));
    }

    private static void OnCompValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CompLevelerGraph objChanged = d as CompLevelerGraph;
      if(objChanged != null){
        objChanged.OnCompValueChanged();
      }
    }

    public void Attach(CompLevelerObj obj)
    {
      // ActiveObject must be set before DataContext, because setting DataContext activates the
      // bindings whose callbacks read ActiveObject.
      ActiveObject = obj;

      DataContext = obj;

      //line style
      m_pathNonGain.Stroke = new SolidColorBrush(EQSettings.GetInstance().GetColor(ActiveObject.Channel));
      m_pathGain.Stroke = new SolidColorBrush(EQSettings.GetInstance().GetColor(ActiveObject.Channel));
    }

    private void OnCompValueChanged()
    {
      double dThresh;
      double dRatio;
      // In compressor mode the knee lies on the unity line at the threshold, and CompRatio is an
      // index into tbRatioValue rather than the ratio itself.
      if(ActiveObject.TypeNo == CompLevelerObj.CompLevelerTypeNo.Comp){
        dThresh = ActiveObject.CompThresh;
        dRatio = CompLevelerObj.tbRatioValue[ActiveObject.CompRatio];
        //thresh point
        m_point.Recalc(new Point(dThresh, dThresh), GetGraphPoint);
      }
      else{
        // In leveler mode a ratio of 0 makes the line flat above the knee. The knee sits
        // LevelerMaxGain to the left of the target on the input axis.
        dThresh = ActiveObject.LevelerTargetLevel;
        dRatio = 0;
        //thresh point
        m_point.Recalc(new Point(dThresh - ActiveObject.LevelerMaxGain, dThresh), GetGraphPoint);
      }

      //line for maximum input level
      double dMax = 20 - dThresh;
      double dCompOut = dMax * dRatio;
      double dResultY = dThresh + dCompOut;
      Point[] ary = new Point[3];
      ary[0] = GetGraphPoint(20, dResultY);
      if(ActiveObject.TypeNo == CompLevelerObj.CompLevelerTypeNo.Comp){
        //COMP mode
        ary[1] = GetGraphPoint(dThresh, dThresh);
        ary[2] = GetGraphPoint(-80, -80);
      }
      else{
        //LEVELER mode
        ary[1] = GetGraphPoint(dThresh - ActiveObject.LevelerMaxGain, dThresh);
        ary[2] = GetGraphPoint(-80, -80 + ActiveObject.LevelerMaxGain);
      }
      UpdatePath(m_pathNonGain, ary);

      //line for gain value
      if(ActiveObject.TypeNo == CompLevelerObj.CompLevelerTypeNo.Comp){
        //COMP mode
        Point[] aryGain = new Point[3];
        aryGain[0] = GetGraphPoint(20, dResultY + ActiveObject.CompGain);
        aryGain[1] = GetGraphPoint(dThresh, dThresh + ActiveObject.CompGain);
        aryGain[2] = GetGraphPoint(-80, -80 + ActiveObject.CompGain);
        UpdatePath(m_pathGain, aryGain);

        m_pathGain.Visibility = Visibility.Visible;
      }
      else{
        //LEVELER mode
        m_pathGain.Visibility = Visibility.Hidden;
      }
    }

  }
}
