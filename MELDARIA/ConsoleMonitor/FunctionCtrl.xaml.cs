/*
 * Shows a console's function switches as labels, buttons and tooltips, along with a key-lock LED
 * and a translucent cover that masks the panel while key lock is on. The constructor gathers the
 * XAML-named elements into lists that share one index, then fills the labels from DataStatic for
 * the console ID. ChangeConsoleMode switches between setting mode and operating mode; in operating
 * mode each button gets its DataDynamic status object as DataContext. KeyLockLEDOn is fed by an
 * external one-way binding, and each transfer recolours the LED, redraws the cover and raises
 * KeyLockChanged. FunctionButton sets FuncSWOn to 1 on press, 2 after a 2 s hold, 3 after a 5 s
 * hold and 0 on release.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;
using System.Threading;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.SettingWindow;

namespace MELDARIA.ConsoleMonitor
{
   /// <summary>
   /// FunctionCtrl.xaml の相互作用ロジック
   /// </summary>
   public partial class FunctionCtrl : UserControl
   {
      /// <summary>
      /// The LED, cover and event react only in FunctionCtrl_TargetUpdated, which fires on binding
      /// transfers made through BindKeyLockLEDOn. Calling SetValue directly changes the value
      /// without any visual update.
      /// </summary>
      public static readonly DependencyProperty KeyLockLEDOnProperty = DependencyProperty.Register(
         "KeyLockLEDOn", typeof(bool), typeof(FunctionCtrl) );
      /// <summary>
      /// Bubbling event raised after the LED and cover have already been updated, with the
      /// binding's target object as its source.
      /// </summary>
      public static readonly RoutedEvent KeyLockChangedEvent = EventManager.RegisterRoutedEvent(
          "KeyLockChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FunctionCtrl) );

      /// <summary>
      /// These lists share one index: position i-1 holds the element for function switch number i.
      /// </summary>
      List<TextBlock> m_listLabel = new List<TextBlock>();
      List<FunctionButton> m_listButton = new List<FunctionButton>();
      List<ToolTip> m_listToolTip = new List<ToolTip>();

      Brush m_brRedON = Brushes.Transparent;
      Brush m_brRedOFF = Brushes.Transparent;

      /// <summary>
      /// Added to the canvas once in InitialSetupCtrls. SetKeyLockCover only replaces its geometry
      /// and visibility.
      /// </summary>
      Path m_pathKeyLockCover = new Path();
      /// <summary>
      /// Frames drawn around the holes that the cover leaves over key-lock switches.
      /// </summary>
      List<Rectangle> m_listRectHoleFrame = new List<Rectangle>();

      /// <summary>
      /// Called when the setting button is released; a true result means the switch setup changed
      /// and the labels must be reloaded.
      /// </summary>
      private Func<bool> m_dlgFunctionSetting;

      public FunctionCtrl(ConsoleIDType nConsoleID, Func<bool> dlgFunctionSetting)
      {
         try
         {
            InitializeComponent();

            this.ConsoleID = nConsoleID;
            m_dlgFunctionSetting = dlgFunctionSetting;

            // FindResource throws when a key is missing; the catch below logs the exception and
            // rethrows it, so construction fails.
            m_brRedON = this.FindResource("RedLED_ON_Brush") as Brush;
            m_brRedOFF = this.FindResource("RedLED_OFF_Brush") as Brush;

            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(FunctionCtrl_TargetUpdated);

            // Must run before SetLabelAndToolTips, which indexes the label and tooltip lists that
            // this call fills.
            this.InitialSetupCtrls();

            this.SetLabelAndToolTips();
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
            throw ex;
         }
      }

      public ConsoleIDType ConsoleID { get; private set; }
      public bool KeyLockLEDOn
      {
         get { return (bool)GetValue(KeyLockLEDOnProperty); }
         set { SetValue(KeyLockLEDOnProperty, value); }
      }

      private void m_btnFunctionSetting_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         try
         {
            // Pressed-look feedback; the mouse-up handler restores the normal background.
            m_btnFunctionSetting.Background = this.FindResource("FaderKnobCenterBrush_Silver") as Brush;
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void m_btnFunctionSetting_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         try
         {
            // The callback runs synchronously inside the mouse-up handler, so the background is
            // reset only after it returns.
            bool bCustomized = m_dlgFunctionSetting();
            if (bCustomized)
            {
               this.SetLabelAndToolTips();
            }
            m_btnFunctionSetting.Background = this.FindResource("Button_Background_Off_Brush") as Brush;
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void FunctionCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
      {
         try
         {
            // TargetUpdated is a bubbling routed event, so child FunctionButtons raise it here for
            // their FuncLEDOn bindings too; matching the property name filters those out.
            if (e.Property.Name == KeyLockLEDOnProperty.Name)
            {
               m_ledLock.Fill = (KeyLockLEDOn ? m_brRedON : m_brRedOFF);

               this.SetKeyLockCover(KeyLockLEDOn);

               this.RaiseEvent(new RoutedEventArgs(KeyLockChangedEvent, e.TargetObject));
            }
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void InitialSetupCtrls()
      {
         m_listLabel.Add(m_txt1);
         m_listLabel.Add(m_txt2);
         m_listLabel.Add(m_txt3);
         m_listLabel.Add(m_txt4);
         m_listLabel.Add(m_txt5);
         m_listLabel.Add(m_txt6);
         m_listLabel.Add(m_txt7);
         m_listLabel.Add(m_txt8);

         m_listButton.Add(m_btn1);
         m_listButton.Add(m_btn2);
         m_listButton.Add(m_btn3);
         m_listButton.Add(m_btn4);
         m_listButton.Add(m_btn5);
         m_listButton.Add(m_btn6);
         m_listButton.Add(m_btn7);
         m_listButton.Add(m_btn8);

         m_listRectHoleFrame.Add(this.m_rectHole1);
         m_listRectHoleFrame.Add(this.m_rectHole2);
         m_listRectHoleFrame.Add(this.m_rectHole3);
         m_listRectHoleFrame.Add(this.m_rectHole4);
         m_listRectHoleFrame.Add(this.m_rectHole5);
         m_listRectHoleFrame.Add(this.m_rectHole6);
         m_listRectHoleFrame.Add(this.m_rectHole7);
         m_listRectHoleFrame.Add(this.m_rectHole8);

         // Tooltips are appended in enumeration order, so m_listToolTip[i-1] matches switch i only
         // if the enumeration yields 1, 2, 3… in ascending order.
         foreach (int i in DataConst.ConsoleFuncSwEnumeration())
         {
            m_listLabel[i-1].TextWrapping = TextWrapping.Wrap;

            m_listToolTip.Add(new ToolTip());
            m_listButton[i-1].ToolTip = m_listToolTip[i-1];
         }

         // The cover path sits on the function canvas above the buttons, so the holes cut into it
         // leave the key-lock switches uncovered.
         m_canvasFunction.Children.Add(m_pathKeyLockCover);
      }

      private void SetLabelAndToolTips()
      {
         foreach (int i in DataConst.ConsoleFuncSwEnumeration())
         {
            // setup labels
            ConsoleFuncSwInfo cfsInfo = DataStatic.GetConsoleFuncSwInfo(this.ConsoleID, i);
            // When no info exists for a switch, its label and tooltip keep whatever an earlier
            // call set.
            if (cfsInfo != null)
            {
               m_listLabel[i-1].Text = cfsInfo.Name;

               // change font size according to text length
               CultureInfo culture = Thread.CurrentThread.CurrentCulture;
               // Under ja-JP the font size steps down by character count: a 4-character name gets
               // 15, 11 characters get 12, and 12 or more get 8. Other cultures use a fixed 12
               // with ellipsis trimming.
               if (culture.Equals(new CultureInfo("ja-JP")))
               {
                  int nTextLength = m_listLabel[i-1].Text.Length;
                  if (nTextLength < 5)
                  {
                     m_listLabel[i-1].FontSize = 15;
                  }
                  else if (nTextLength < 12)
                  {
                     m_listLabel[i-1].FontSize = 12;
                  }
                  else
                  {
                     m_listLabel[i-1].FontSize = 8;
                  }
               }
               else
               {
                  m_listLabel[i-1].FontSize = 12;
                  m_listLabel[i-1].TextTrimming = TextTrimming.CharacterEllipsis;
               }
            }

            // setup tooltips
            if (cfsInfo != null)
            {
               m_listToolTip[i-1].Content = cfsInfo.Name;

               // An empty name removes the label's tooltip. The button keeps its tooltip object,
               // now with empty content.
               m_listLabel[i-1].ToolTip = (cfsInfo.Name == "" ? null : m_listToolTip[i-1]);
            }
         }
      }

      public void ChangeConsoleMode(bool bSettingMode)
      {
         // Labels are refreshed on every mode change, so edits made in setting mode show up on
         // return to operating mode.
         this.SetLabelAndToolTips();

         if (bSettingMode)
         {
            // In setting mode no switch can be pressed, and the lock LED, its text and the cover
            // are hidden.
            foreach (Button button in m_listButton)
            {
               button.IsEnabled = false;
            }
            m_btnFunctionSetting.Visibility = Visibility.Visible;
            m_ledLock.Visibility = Visibility.Hidden;
            m_tbLock.Visibility = Visibility.Hidden;

            SetKeyLockCover(false);
         }
         else
         {
            // The counter treats list order as switch number, starting at 1, matching the indices
            // filled in InitialSetupCtrls.
            int i = 1;
            foreach (FunctionButton button in m_listButton)
            {
               button.IsEnabled = true;

               ConsoleFuncSwInfo cfsInfo = DataStatic.GetConsoleFuncSwInfo(this.ConsoleID, i);
               if (cfsInfo != null)
               {
                  // Switches assigned no function or LocalPA_LED stay disabled after the blanket
                  // enable above.
                  if ((cfsInfo.CFSA.Function == CFSFunction.None) || (cfsInfo.CFSA.Function == CFSFunction.LocalPA_LED))
                  {
                     button.IsEnabled = false;
                  }
               }

               ConsoleFuncSwStatusObj statusObj = DataDynamic.GetConsoleFuncSwStatusObj(this.ConsoleID, i);
               // The button's FuncSWOn and FuncLEDOn bindings resolve against this status object.
               button.DataContext = statusObj;
               i++;
            }
            m_btnFunctionSetting.Visibility = Visibility.Hidden;
            m_ledLock.Visibility = Visibility.Visible;
            m_tbLock.Visibility = Visibility.Visible;

            // Reapplies the cover for the current LED state, since entering setting mode removed
            // it.
            SetKeyLockCover(KeyLockLEDOn);
         }
      }

      private void SetKeyLockCover(bool bKeyLockOn)
      {
         if (bKeyLockOn)
         {
            // draw "Key Lock On"
            GeometryGroup group = new GeometryGroup();
            // With EvenOdd, each rectangle added inside the base cover becomes a hole instead of
            // extra fill.
            group.FillRule = FillRule.EvenOdd;

            // Add the base cover
            PathGeometry path = this.FindResource("pathCover") as PathGeometry;
            group.Children.Add(path);

            // Remove the area of the key lock function switches
            double deltaX = 105.827; // space between function buttons
            foreach (int i in DataConst.ConsoleFuncSwEnumeration())
            {
               ConsoleFuncSwInfo cfsInfo =  DataStatic.GetConsoleFuncSwInfo(this.ConsoleID , i);
               FunctionInfo fInfo = new FunctionInfo(i, cfsInfo);
               // Only switches whose function is KeyLock are left uncovered, so they can still be
               // pressed to release the lock.
               if (fInfo.Function == CFSFunction.KeyLock)
               {
                  RectangleGeometry rect = new RectangleGeometry();
                  rect.Rect = new Rect( 27.616 + deltaX * (i-1), 4.22534, 100.708, 100.41736 );
                  rect.RadiusX = 3;
                  rect.RadiusY = 3;
                  group.Children.Add(rect);

                  // Frames are only shown here; the off branch hides all of them together.
                  m_listRectHoleFrame[i-1].Visibility = Visibility.Visible;
               }
            }

            m_pathKeyLockCover.Data = group;
            m_pathKeyLockCover.Fill = this.FindResource("KeyLockCoverBrush") as Brush;
            // Partial opacity keeps the covered buttons visible under the cover.
            m_pathKeyLockCover.Opacity = 0.3;
            m_pathKeyLockCover.Visibility = Visibility.Visible;

            m_rectKeyLockLEDPedestal.Visibility = Visibility.Visible;
         }
         else
         {
            foreach (Rectangle rect in m_listRectHoleFrame)
            {
               rect.Visibility = Visibility.Hidden;
            }
            // Clearing Data as well as hiding the path drops the old geometry, so the next
            // key-lock-on call builds a new group.
            m_pathKeyLockCover.Data = null;
            m_pathKeyLockCover.Visibility = Visibility.Hidden;

            m_rectKeyLockLEDPedestal.Visibility = Visibility.Hidden;
         }
      }

      #region public API for binding

      /// <summary>
      /// One-way binding from the source to KeyLockLEDOn. NotifyOnTargetUpdated is needed, because
      /// without it FunctionCtrl_TargetUpdated never runs.
      /// </summary>
      public void BindKeyLockLEDOn(string bindPath, object bindSource)
      {
         Binding binding = new Binding(bindPath);
         binding.Source = bindSource;
         binding.Mode = BindingMode.OneWay;
         binding.NotifyOnTargetUpdated = true;

         this.SetBinding(KeyLockLEDOnProperty, binding);
      }

      #endregion

   }

   /// <summary>
   /// Button that paints one of four backgrounds from its LED and switch state, and writes press
   /// and hold duration back through FuncSWOn.
   /// </summary>
   public class FunctionButton : Button
   {
      #region internal class private member

      /// <summary>
      /// Keys identifying the two hold timers in m_thKeyHold.
      /// </summary>
      private enum KeyHold
      {
         Hold2Sec,
         Hold5Sec
      }
      #endregion

      #region private data

      private TimerHelper m_thKeyHold = new TimerHelper();

      /// <summary>
      /// Static brushes shared by every FunctionButton, looked up once by the first instance
      /// constructed.
      /// </summary>
      private static Brush m_brBtnONgreen = null;
      private static Brush m_brBtnOFF = null;
      private static Brush m_brBtnPressedONgreen = null;
      private static Brush m_brBtnPressedOFF = null;

      /// <summary>
      /// 0 means released, 1 pressed, 2 held for 2 s and 3 held for 5 s.
      /// </summary>
      public static readonly DependencyProperty FuncSWOnProperty = DependencyProperty.Register(
         "FuncSWOn", typeof(int), typeof(FunctionButton));
      public static readonly DependencyProperty FuncLEDOnProperty = DependencyProperty.Register(
         "FuncLEDOn", typeof(bool), typeof(FunctionButton));

      #endregion

      public FunctionButton()
      {
         try
         {
            // Neither binding sets a Source, so both resolve against the DataContext that
            // ChangeConsoleMode assigns. TwoWay pushes FuncSWOn back to the status object.
            Binding bindingSW = new Binding("FuncSWOn");
            bindingSW.Mode = BindingMode.TwoWay;
            this.SetBinding(FunctionButton.FuncSWOnProperty, bindingSW);

            Binding bindingLED = new Binding("FuncLEDOn");
            bindingLED.Mode = BindingMode.TwoWay;
            // Only the LED binding notifies, so the button repaints when the LED changes. Switch
            // changes repaint explicitly in the mouse handlers.
            bindingLED.NotifyOnTargetUpdated = true;
            this.SetBinding(FunctionButton.FuncLEDOnProperty, bindingLED);

            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(FunctionButton_TargetUpdated);
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(FunctionButton_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(FunctionButton_PreviewMouseLeftButtonUp);

            m_thKeyHold.RegisterTimer(KeyHold.Hold2Sec, new System.EventHandler(this.On2SecHold));
            m_thKeyHold.RegisterTimer(KeyHold.Hold5Sec, new System.EventHandler(this.On5SecHold));
           
            if (null == m_brBtnONgreen)
            {
               m_brBtnONgreen = this.FindResource("Button_Background_OnGreen_Brush") as Brush;
            }
            if (null == m_brBtnOFF)
            {
               m_brBtnOFF = this.FindResource("Button_Background_Off_Brush") as Brush;
            }
            if (null == m_brBtnPressedONgreen)
            {
               m_brBtnPressedONgreen = this.FindResource("Button_Background_PressedOnGreen_Brush") as Brush;
            }
            if (null == m_brBtnPressedOFF)
            {
               m_brBtnPressedOFF = this.FindResource("Button_Background_PressedOff_Brush") as Brush;
            }
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
            throw ex;
         }
      }

      public int FuncSWOn
      {
         get { return (int)GetValue(FuncSWOnProperty); }
         set { SetValue(FuncSWOnProperty, value); }
      }
      public bool FuncLEDOn
      {
         get { return (bool)GetValue(FuncLEDOnProperty); }
         set { SetValue(FuncLEDOnProperty, value); }
      }

      private void FunctionButton_TargetUpdated(object sender, DataTransferEventArgs e)
      {
         try
         {
            ChangeSetButtonColor();
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void FunctionButton_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
      {
         try
         {
            this.FuncSWOn = 1;
            this.ChangeSetButtonColor();

            // Both timers start on press. Holding for 6 s moves FuncSWOn from 1 to 2 at 2 s and to
            // 3 at 5 s.
            m_thKeyHold.Start(KeyHold.Hold2Sec, 2000);
            m_thKeyHold.Start(KeyHold.Hold5Sec, 5000);
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void FunctionButton_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
      {
         try
         {
            this.FuncSWOn = 0;
            this.ChangeSetButtonColor();

            // Releasing before a timer fires cancels it, so a short press produces only 1 then 0.
            m_thKeyHold.Stop(KeyHold.Hold2Sec);
            m_thKeyHold.Stop(KeyHold.Hold5Sec);
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void On2SecHold(object sender, EventArgs e)
      {
         try
         {
            // The timer's Tag holds the KeyHold key; stopping that timer makes each hold fire only
            // once per press.
            DispatcherTimer timer = sender as DispatcherTimer;
            if (null != timer)
            {
               m_thKeyHold.Stop(timer.Tag);

               // Guards against a tick that arrives after release, so FuncSWOn is not raised once
               // it is back at 0.
               if (this.FuncSWOn > 0)
               {
                  this.FuncSWOn = 2;
               }
            }
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      private void On5SecHold(object sender, EventArgs e)
      {
         try
         {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (null != timer)
            {
               m_thKeyHold.Stop(timer.Tag);

               if (this.FuncSWOn > 0)
               {
                  this.FuncSWOn = 3;
               }
            }
         }
         catch (Exception ex)
         {
            LoggingHelper.ErrorLog(ex);
         }
      }

      /// <summary>
      /// Picks one of four brushes: LED off or on, crossed with released (0) or any pressed value
      /// (1–3).
      /// </summary>
      private void ChangeSetButtonColor()
      {
         Brush brNewBkground;

         if (!this.FuncLEDOn)
         {
            if (0 == this.FuncSWOn)
            {
               brNewBkground = m_brBtnOFF;
            }
            else // pressed
            {
               brNewBkground = m_brBtnPressedOFF;
            }
         }
         else // (this.FuncLEDOn)
         {
            if (0 == this.FuncSWOn)
            {
               brNewBkground = m_brBtnONgreen;
            }
            else // pressed
            {
               brNewBkground = m_brBtnPressedONgreen;
            }
         }

         this.Background = brNewBkground;
      }
   }
}
