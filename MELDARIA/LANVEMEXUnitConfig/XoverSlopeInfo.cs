/*
 * Holds the view state of one crossover channel row for WPF binding: name, group position, the
 * five check flags, the six enable flags, the template path and a composed image. The check and
 * enable flags live in arrays indexed by the MIDICHECKBOX and MIDIENABLE enums, and SetCheck and
 * SetEnable reach them by those index values. Each filter or template check change redraws
 * ImageSource by laying a slope symbol over BaseImage, and each property change is reported
 * through PropertyChanged.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class XoverSlopeInfo : INotifyPropertyChanged
    {
        public const int N_MAXSLOPENUM = 4;

        private string m_sTemplatePath = null;
        private ImageSource m_imgSource = null;
        private PropertyChangedEventHandler m_propertyChangedHandler;
        /// <summary>
        /// Five check flags indexed by MIDICHECKBOX and six enable flags indexed by MIDIENABLE. All
        /// of them start false.
        /// </summary>
        private bool[] m_bChecked = new bool[5];
        private bool[] m_bEnabled = new bool[6];
        /// <summary>
        /// A filter number of 1 selects the 12 slope and 2 selects the 24 slope. Any other value
        /// leaves both unset. BaseImage is still null here, so the CreateImage calls made by these
        /// setters leave ImageSource null until a base image is assigned.
        /// </summary>
        public XoverSlopeInfo(int nChannel, string name, int nCombinationNum, int nChannelOffset,
            int nHPFNum, int nLPFNum, bool bUsingTemplate, string sTemplateFileName)
        {
            this.ChannelGroup = nChannel;
            this.Name = name;
            this.CombinationNum = nCombinationNum;
            this.ChannelOffset = nChannelOffset;
            this.IsHPF12 = (nHPFNum == 1) ? true : false;
            this.IsHPF24 = (nHPFNum == 2) ? true : false;
            this.IsLPF12 = (nLPFNum == 1) ? true : false;
            this.IsLPF24 = (nLPFNum == 2) ? true : false;
            this.IsTemplate = bUsingTemplate;
            this.TemplatePath = sTemplateFileName;

        }

        public string Name { get; set; }
        public int ChannelGroup { get; set; }

        public bool IsHPF12Enabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.HPF12]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.HPF12] = value;
                NotifyPropertyChange("IsHPF12Enabled");
            }
        }
        /// <summary>
        /// Each filter setter stores the flag, notifies, and then rebuilds ImageSource, so the
        /// image always matches the current checks.
        /// </summary>
        public bool IsHPF12
        {
            get { return m_bChecked[(int)MIDICHECKBOX.HPF12]; }
            set
            {
                m_bChecked[(int)MIDICHECKBOX.HPF12] = value;
                NotifyPropertyChange("IsHPF12");
                CreateImage();
            }
        }

        public bool IsHPF24Enabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.HPF24]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.HPF24] = value;
                NotifyPropertyChange("IsHPF24Enabled");
            }
        }

        public bool IsHPF24
        {
            get { return m_bChecked[(int)MIDICHECKBOX.HPF24]; }
            set
            {
                m_bChecked[(int)MIDICHECKBOX.HPF24] = value;
                NotifyPropertyChange("IsHPF24");
                CreateImage();
            }
        }

        public bool IsLPF12Enabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.LPF12]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.LPF12] = value;
                NotifyPropertyChange("IsLPF12Enabled");
            }
        }

        public bool IsLPF12
        {
            get { return m_bChecked[(int)MIDICHECKBOX.LPF12]; }
            set
            {
                m_bChecked[(int)MIDICHECKBOX.LPF12] = value;
                NotifyPropertyChange("IsLPF12");
                CreateImage();
            }
        }

        public bool IsLPF24Enabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.LPF24]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.LPF24] = value;
                NotifyPropertyChange("IsLPF24Enabled");
            }
        }

        public bool IsLPF24
        {
            get { return m_bChecked[(int)MIDICHECKBOX.LPF24]; }
            set
            {
                m_bChecked[(int)MIDICHECKBOX.LPF24] = value;
                NotifyPropertyChange("IsLPF24");
                CreateImage();
            }
        }

        public bool IsTemplateChkEnabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.Template]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.Template] = value;
                NotifyPropertyChange("IsTemplateChkEnabled");
            }
        }

        public bool IsTemplate
        {
            get { return m_bChecked[(int)MIDICHECKBOX.Template]; }
            set
            {
                m_bChecked[(int)MIDICHECKBOX.Template] = value;
                NotifyPropertyChange("IsTemplate");
                CreateImage();
            }
        }


        /// <summary>
        /// Also raises TemplateBtnText, because that text depends on this flag when no template
        /// path is set.
        /// </summary>
        public bool IsTemplateBtnEnabled
        {
            get { return m_bEnabled[(int)MIDIENABLE.TemplateBtn]; }
            set
            {
                m_bEnabled[(int)MIDIENABLE.TemplateBtn] = value;
                NotifyPropertyChange("IsTemplateBtnEnabled");
                NotifyPropertyChange("TemplateBtnText");
            }
        }
        /// <summary>
        /// Shows the file name of a non-empty TemplatePath. With no path it shows "Click" when the
        /// button is enabled and "-----" otherwise.
        /// </summary>
        public string TemplateBtnText
        {
            get
            {
                if (TemplatePath != null && TemplatePath.Length > 0)
                {
                    return Path.GetFileName(TemplatePath);
                }
                else
                {
                    if (this.IsTemplateBtnEnabled)
                    {
                        return "Click";
                    }
                    else
                    {
                        return "-----";
                    }
                }
            }
        }

        public int CombinationNum { get; set; }
        public int ChannelOffset { get; set; }

        public string TemplatePath
        {
            get { return m_sTemplatePath; }
            set
            {
                m_sTemplatePath = value;
                this.NotifyPropertyChange("TemplateBtnText");
            }
        }

        
        private static readonly BitmapSource[] m_aryBmp =
        {
            ImageHelper.ConvertToBitmapSource(MELDARIA.LANVEMEXUnitConfig.Properties.Resources.HPF_SLOPE),
            ImageHelper.ConvertToBitmapSource(MELDARIA.LANVEMEXUnitConfig.Properties.Resources.LPF_SLOPE),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.BPF_SLOPE),
        };

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// Handlers are kept in a private delegate so that NotifyPropertyChange can invoke them
        /// directly.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                m_propertyChangedHandler += value;
            }
            remove
            {
                m_propertyChangedHandler -= value;
            }
        }

        #endregion

        protected void NotifyPropertyChange(string name)
        {
            if (m_propertyChangedHandler != null)
            {
                m_propertyChangedHandler(this, new PropertyChangedEventArgs(name));
            }
        }

        public ImageSource ImageSource
        {
            get { return m_imgSource; }
            set
            {
                m_imgSource = value;
                NotifyPropertyChange("ImageSource");
            }
        }

        
        /// <summary>
        /// Chooses the symbol to draw: HPF only uses image 0, HPF and LPF together use image 2, and
        /// LPF only uses image 1. With no filter checked the symbol is null, so the result is
        /// BaseImage on its own.
        /// </summary>
        public void CreateImage()
        {
            BitmapSource bmpImage = null;
            if (this.IsHPF12 || this.IsHPF24)
            {
                if (!this.IsLPF12 && !this.IsLPF24)
                {
                    bmpImage = m_aryBmp[0];
                }
                else
                {
                    bmpImage = m_aryBmp[2];
                }
            }
            else if (this.IsLPF12 || this.IsLPF24)
            {
                bmpImage = m_aryBmp[1];
            }

            this.ImageSource = this.CreateImage(this.BaseImage, bmpImage);
        }

        /// <summary>
        /// Returns bs1 unchanged if either layer is missing. Otherwise it draws both layers from
        /// the top-left corner at their own sizes, with bs2 on top, and freezes the result so it
        /// can no longer be modified.
        /// </summary>
        private ImageSource CreateImage(ImageSource bs1, ImageSource bs2)
        {
            if (bs1 == null || bs2 == null)
            {
                return bs1;
            }

            

            DrawingGroup dres = new DrawingGroup();

            ImageDrawing dr1 = new ImageDrawing();
            dr1.Rect = new Rect(0, 0, bs1.Width, bs1.Height);
            dr1.ImageSource = bs1;
            dres.Children.Add(dr1);
            ImageDrawing dr2 = new ImageDrawing();
            dr2.Rect = new Rect(0, 0, bs2.Width, bs2.Height);
            dr2.ImageSource = bs2;
            dres.Children.Add(dr2);

            DrawingImage dimg = new DrawingImage(dres);

            dimg.Freeze();

            return dimg;
        }


        public ImageSource BaseImage { get; set; }

        /// <summary>
        /// Maps a MIDICHECKBOX index to its property, so the image and notifications follow.
        /// Unknown indices are ignored.
        /// </summary>
        public void SetCheck(int nIndex, bool bChecked)
        {
            switch (nIndex)
            {
                case (int)MIDICHECKBOX.HPF12:
                    this.IsHPF12 = bChecked;
                    break;
                case (int)MIDICHECKBOX.HPF24:
                    this.IsHPF24 = bChecked;
                    break;
                case (int)MIDICHECKBOX.LPF12:
                    this.IsLPF12 = bChecked;
                    break;
                case (int)MIDICHECKBOX.LPF24:
                    this.IsLPF24 = bChecked;
                    break;
                case (int)MIDICHECKBOX.Template:
                    this.IsTemplate = bChecked;
                    break;
            }
        }

        /// <summary>
        /// Maps a MIDIENABLE index to its enable property. Unknown indices are ignored.
        /// </summary>
        public void SetEnable(int nIndex, bool bEnabled)
        {
            switch (nIndex)
            {
                case (int)MIDIENABLE.HPF12:
                    this.IsHPF12Enabled = bEnabled;
                    break;
                case (int)MIDIENABLE.HPF24:
                    this.IsHPF24Enabled = bEnabled;
                    break;
                case (int)MIDIENABLE.LPF12:
                    this.IsLPF12Enabled = bEnabled;
                    break;
                case (int)MIDIENABLE.LPF24:
                    this.IsLPF24Enabled = bEnabled;
                    break;
                case (int)MIDIENABLE.Template:
                    this.IsTemplateChkEnabled = bEnabled;
                    break;
                case (int)MIDIENABLE.TemplateBtn:
                    this.IsTemplateBtnEnabled = bEnabled;
                    break;
            }
        }

        /// <summary>
        /// Returns true only when none of the five check flags, template included, is set. The
        /// uncheck handlers use it to restore the box that was just cleared.
        /// </summary>
        public bool IsLastOne()
        {
            foreach (bool b in m_bChecked)
            {
                if (b) return false;
            }

            return true;
        }
    }
}
