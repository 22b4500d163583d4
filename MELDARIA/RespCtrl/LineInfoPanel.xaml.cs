/*
 * Shows a settings row for one EQ channel's graph line, or for the combined line, with a label, a
 * color swatch, a show/hide button and an on/off button. The constructor chooses the label and
 * color from EQSettings and binds the matching GraphLineInfo from the list to this panel. The
 * line's IsLineHidden and IsLineBypass values then flow into the panel's own properties, and the
 * TargetUpdated handler rewrites the button captions from them. The show/hide and on/off buttons
 * toggle the flags on that same line. The color button saves a new color in EQSettings and redraws
 * the swatch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public partial class LineInfoPanel : UserControl
    {
        /// <summary>
        /// Channel this panel describes; IsTotalChnl on it selects the combined-line behavior in
        /// the constructor and the color button.
        /// </summary>
        private EQChnlObj m_eqChnlObj;
        /// <summary>
        /// Line entry whose flags the show and on/off buttons toggle; it is assigned only in the
        /// constructor, from the matching entry of gliList.
        /// </summary>
        private GraphLineInfo m_li;

        public LineInfoPanel(EQChnlObj eqChnlObj, List<GraphLineInfo> gliList)
        {
            try
            {
                InitializeComponent();
                m_eqChnlObj = eqChnlObj;
                // Caption changes are made only in this handler, when a bound IsLineHidden or
                // IsLineBypass value reaches the panel.
                this.TargetUpdated += new EventHandler<System.Windows.Data.DataTransferEventArgs>(LineInfoPanel_TargetUpdated);
                Color clr;
                if (m_eqChnlObj.IsTotalChnl())
                {
                    m_lblChannel.Text = "Combined";
                    clr = EQSettings.GetInstance().GetLastColor();
                }
                else
                {
                    m_lblChannel.Text = string.Format("Channel {0}", m_eqChnlObj.Channel); 
                    clr = EQSettings.GetInstance().GetColor(m_eqChnlObj.Channel);
                }
                SetButtonColor(clr);
                // The combined panel takes the entry with Channel 0, and other panels take the
                // entry with their own channel number. The loop has no break, so every matching
                // entry is bound to this panel and m_li keeps the last one.
                foreach (GraphLineInfo tmpLI in gliList)
                {
                    if (m_eqChnlObj.IsTotalChnl() && tmpLI.Channel == 0)
                    {
                        m_li = tmpLI;
                        tmpLI.Bind(this);
                    }
                    else if (tmpLI.Channel == m_eqChnlObj.Channel)
                    {
                        m_li = tmpLI;
                        tmpLI.Bind(this);
                    }
                }
                // The combined line gets no on/off switch. Hidden rather than Collapsed keeps the
                // button's layout space.
                if (m_eqChnlObj.IsTotalChnl())
                    m_btnOnOff.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void LineInfoPanel_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // The property is matched by name. For example, a true IsLineHidden gives the caption
            // "Hide", and a true IsLineBypass gives "Off".
            if (e.Property.Name == GraphLineInfo.IsLineHiddenProperty.Name)
                m_btnShow.Content = string.Format("{0}", (IsLineHidden) ? "Hide" : "Show");
            else if (e.Property.Name == GraphLineInfo.IsLineBypassProperty.Name)
                m_btnOnOff.Content = string.Format("{0}", (IsLineBypass) ? "Off" : "On");
        }

        #region Properties...
        /// <summary>
        /// These wrap GraphLineInfo's dependency properties so that GraphLineInfo.Bind can target
        /// this panel; the captions follow these values.
        /// </summary>
        public bool IsLineHidden
        {
            get { return (bool)GetValue(GraphLineInfo.IsLineHiddenProperty); }
            set { SetValue(GraphLineInfo.IsLineHiddenProperty, value); }
        }
        public bool IsLineBypass
        {
            get { return (bool)GetValue(GraphLineInfo.IsLineBypassProperty); }
            set { SetValue(GraphLineInfo.IsLineBypassProperty, value); }
        }
        #endregion

        private void m_btnShow_Click(object sender, RoutedEventArgs e)
        {
            // Only the line's flag changes here; the caption updates later, when the bound value
            // comes back through LineInfoPanel_TargetUpdated.
            m_li.IsLineHidden = !m_li.IsLineHidden;
        }

        private void m_btnOnOff_Click(object sender, RoutedEventArgs e)
        {
            m_li.IsLineBypass = !m_li.IsLineBypass;
        }

        private void m_btnColor_Click(object sender, RoutedEventArgs e)
        {
            // The combined panel reads and writes the last color slot, and a channel panel uses
            // its own channel's slot, as the constructor does.
            Color originalColor;
            if (m_eqChnlObj.IsTotalChnl())
                originalColor = EQSettings.GetInstance().GetLastColor();
            else
                originalColor = EQSettings.GetInstance().GetColor(m_eqChnlObj.Channel);           
            var dlg = new ColorDialog(originalColor);
            dlg.Owner = Window.GetWindow(this);
            bool? bResult = dlg.ShowDialog();
            // Settings and swatch change only when the dialog returns true; a cancel leaves both
            // untouched.
            if (bResult.GetValueOrDefault() && bResult.HasValue)
            {
                if (m_eqChnlObj.IsTotalChnl())
                    EQSettings.GetInstance().SetLastColor(dlg.Result);
                else
                    EQSettings.GetInstance().SetColor(m_eqChnlObj.Channel, dlg.Result);
                SetButtonColor(dlg.Result);
            }
        }

        /// <summary>
        /// Fills a rectangle the size of m_imgColor with the color. The pen uses the same brush at
        /// zero thickness, so no outline shows. Freezing makes the image unmodifiable before it is
        /// assigned.
        /// </summary>
        public void SetButtonColor(Color newColor)
        {
            GeometryGroup gg = new GeometryGroup();
            gg.Children.Add(new RectangleGeometry(new Rect(0.0, 0.0, m_imgColor.Width, m_imgColor.Height)));

            GeometryDrawing gd = new GeometryDrawing();
            gd.Geometry = gg;
            gd.Brush = new SolidColorBrush(newColor);
            gd.Pen = new Pen(gd.Brush, 0.0);

            DrawingImage img = new DrawingImage(gd);
            img.Freeze();
            m_imgColor.Source = img;
        }
    }
}
