/*
 * Display-side wrapper for one channel's crossover combination, built from an XoverCombination and
 * bound to the view. It exposes five checked flags and five enabled flags, indexed 0 to 4 for
 * none, single, two-way, three-way and four-way, and each raises PropertyChanged when set so bound
 * controls refresh. The constructor checks the one flag that matches CombinationNum; the enabled
 * flags start false until a caller sets them. Callers working by index use SetCheck and SetEnable,
 * which go through the properties so the notifications still fire.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Markup;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.ComponentModel.Design;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// 显示用的Data
    /// </summary>
    public class XoverCombInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The flag arrays have five entries, indices 0 through this value, so index 0 stands for
        /// no combination.
        /// </summary>
        public const int N_MAXCOMBNUM = 4;

        /// <summary>
        /// Checked state for each combination index; backs None through Fourway.
        /// </summary>
        private bool[] m_bChecked = new bool[5];

        private BitmapSource m_imgSource = null;

        /// <summary>
        /// Enabled state for each index; all entries are false after construction, so every option
        /// starts disabled until set.
        /// </summary>
        private bool[] m_bEnabled = new bool[5];

        public XoverCombInfo(XoverCombination xc)
        {
            this.Channel = xc.Channel;
            this.Name = xc.ChannelName;

            this.CombinationNum = xc.CombinationNum;
            this.ChOffset = xc.ChOffset;

            // One of the five flags becomes true when CombinationNum is 0 to 4; any other value
            // leaves all of them false. Example: CombinationNum 2 sets only Twoway.
            this.None = (xc.CombinationNum == 0) ? true : false ;
            this.Single = (xc.CombinationNum == 1) ? true : false;
            this.Twoway = (xc.CombinationNum == 2) ? true : false;
            this.Threeway = (xc.CombinationNum == 3) ? true : false;
            this.Fourway = (xc.CombinationNum == 4) ? true : false;

            this.HPFNum = xc.HPFNum;
            this.LPFNum = xc.LPFNum;
        }

        #region Public Properties


        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 通道
        /// </summary>
        public int Channel { get; set; }

        #region CrossOver设置是否可用↓↓

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsNoneEnabled
        {
            get { return m_bEnabled[0]; }
            set
            {
                m_bEnabled[0] = value;
                this.NotifyPropertyChange("IsNoneEnabled");
            }
        }

        public bool None
        {
            get { return m_bChecked[0]; }
            set
            {
                // Setting a checked flag changes only that one entry. The other flags and
                // CombinationNum are not updated here, so a caller that selects one option must
                // clear the rest itself.
                m_bChecked[0] = value;
                this.NotifyPropertyChange("None");
            }
        }


        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsSingleEnabled
        {
            get { return m_bEnabled[1]; }
            set
            {
                m_bEnabled[1] = value;
                this.NotifyPropertyChange("IsSingleEnabled");
            }
        }
        /// <summary>
        /// 档内1
        /// </summary>
        public bool Single
        {
            get { return m_bChecked[1]; }
            set 
            {
                m_bChecked[1] = value;
                this.NotifyPropertyChange("Single");
            }
        }

        public bool IsTwowayEnabled
        {
            get { return m_bEnabled[2]; }
            set
            {
                m_bEnabled[2] = value;
                this.NotifyPropertyChange("IsTwowayEnabled");
            }
        }
        /// <summary>
        /// 档内2
        /// </summary>
        public bool Twoway
        {
            get { return m_bChecked[2]; }
            set 
            {
                m_bChecked[2] = value;
                this.NotifyPropertyChange("Twoway");
            }
        }

        public bool IsThreewayEnabled
        {
            get { return m_bEnabled[3]; }
            set
            {
                m_bEnabled[3] = value;
                this.NotifyPropertyChange("IsThreewayEnabled");
            }
        }
        /// <summary>
        /// 档内3
        /// </summary>
        public bool Threeway
        {
            get { return m_bChecked[3]; }
            set 
            {
                m_bChecked[3] = value;
                this.NotifyPropertyChange("Threeway");
            }
        }

        public bool IsFourwayEnabled
        {
            get { return m_bEnabled[4]; }
            set
            {
                m_bEnabled[4] = value;
                this.NotifyPropertyChange("IsFourwayEnabled");
            }
        }
        /// <summary>
        /// 档内4
        /// </summary>
        public bool Fourway
        {
            get { return m_bChecked[4]; }
            set 
            {
                m_bChecked[4] = value;
                this.NotifyPropertyChange("Fourway");
            }
        }

        #endregion

        /// <summary>
        /// 档内段数
        /// </summary>
        public int CombinationNum { get; set; }
         /// <summary>
        /// 通道偏移量
        /// </summary>
        public int ChOffset { get; set; }

        /// <summary>
        ///HPF段数
        /// </summary>
        public int HPFNum { get; set; }

        /// <summary>
        /// LPF段数
        /// </summary>
        public int LPFNum { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public BitmapSource ImageSource
        {
            // ImageSource notifies on change so a new picture is redrawn. Name, Channel,
            // CombinationNum, ChOffset, HPFNum and LPFNum do not notify, so bound views do not see
            // later changes to them.
            get { return m_imgSource; }
            set
            {
                m_imgSource = value;
                NotifyPropertyChange("ImageSource");
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Maps index 0 to 4 onto None through Fourway; any index outside that range is ignored
        /// without error.
        /// </summary>
        public void SetCheck(int nIndex, bool bChecked)
        {
            switch (nIndex)
            {
                case 0:
                    this.None = bChecked;
                    break;
                case 1:
                    this.Single = bChecked;
                    break;
                case 2:
                    this.Twoway = bChecked;
                    break;
                case 3:
                    this.Threeway = bChecked;
                    break;
                case 4:
                    this.Fourway = bChecked;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same index mapping as SetCheck, applied to the enabled flags.
        /// </summary>
        public void SetEnable(int nIndex, bool bEnabled)
        {
            switch (nIndex)
            {
                case 0:
                    this.IsNoneEnabled = bEnabled;
                    break;
                case 1:
                    this.IsSingleEnabled = bEnabled;
                    break;
                case 2:
                    this.IsTwowayEnabled = bEnabled;
                    break;
                case 3:
                    this.IsThreewayEnabled = bEnabled;
                    break;
                case 4:
                    this.IsFourwayEnabled = bEnabled;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// PropertyValue变更时Notify
        /// </summary>
        protected void NotifyPropertyChange(string name)
        {
            // Raises the event even when the new value equals the old one; does nothing when no
            // handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Declared virtual, so a subclass can override the event accessors.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
