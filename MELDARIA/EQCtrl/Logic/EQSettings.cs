/*
 * Holds the EQ editor's user preferences in one shared instance: frequency and gain slider
 * resolution, Q display mode, import folder and type, two enable flags and the per-channel line
 * colours. The private constructor loads values through ProfileHelper under the executable's name
 * and the EQSettings section. Some setters write back at once, and the other values are written by
 * the finalizer. Changes to the display mode and the colours bump a counter and raise
 * PropertyChanged. The Bind helpers attach one-way bindings from those counters to dependency
 * properties on UI elements, so the elements can react through the binding.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Media.Animation;

namespace MELDARIA.EQCtrl.Logic
{
    //
    // 【備考】
    // ・DispOctaveModeChangedについて
    // EQSettingsの値が変更されたら、本プロパティの属性のあるFramework要素にも通知することができる。
    // BindDispOctaveModeChanged()参照
    //

    public class EQSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The executable's name without extension, used as the first argument of every
        /// ProfileHelper call here.
        /// </summary>
        static readonly string m_sAppName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
        const string m_sKeyName = "EQSettings";

        // シングルトン
        static EQSettings m_instance = new EQSettings();

        bool m_bFreqIncrementsFine;
        /// <summary>
        /// Gain step, only ever assigned 0.1 or 0.5; comparisons with 0.1 elsewhere rely on these
        /// exact literals.
        /// </summary>
        double m_bGainIncrements;
        string m_sImportDirName;
        int m_nLastSelectedImportType;
        bool m_bEnableTD1;
        bool m_bEnableCSV;
        /// <summary>
        /// Static, so one display mode is shared by every channel and instance.
        /// </summary>
        static QDispMode m_nQDispMode;

        #region Framework Element Binding Properties
        /// <summary>
        /// Registered with DependencyObject as owner so it can be set on any element. The name must
        /// stay equal to the property name and to the PropertyChanged string in SetQDispMode, or
        /// the binding won't update.
        /// </summary>
        public static readonly DependencyProperty DispOctaveModeChangedProperty = DependencyProperty.Register(
            "DispOctaveModeChanged", typeof(UInt32), typeof(DependencyObject));

        // 表示OCTAVE指定の変更（Ex. GraphViewやGridView）
        protected UInt32 m_nDispOctaveModeChanged;

        /// <summary>
        /// A counter incremented by each SetQDispMode; bound targets react to the change, not to
        /// the value.
        /// </summary>
        public UInt32 DispOctaveModeChanged
        {
            get { return m_nDispOctaveModeChanged; }
        }
        #endregion

        #region Framework Element Binding Properties
        /// <summary>
        /// Same pattern as the display-mode property, driven by ColorChanged from SetColor and
        /// SetLastColor.
        /// </summary>
        public static readonly DependencyProperty ColorChangedProperty = DependencyProperty.Register(
            "ColorChanged", typeof(UInt32), typeof(DependencyObject));

        // color
        protected static Color[] m_colLine = 
        { 
            Color.FromRgb(0xFF,0x00,0x00), 
            Color.FromRgb(0x00,0xFF,0x00), 
            Color.FromRgb(0x00,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x00), 
            Color.FromRgb(0xFF,0x00,0x80), 
            Color.FromRgb(0x80,0xFF,0x80), 
            Color.FromRgb(0x80,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x80), 

            Color.FromRgb(0xFF,0x00,0x00), 
            Color.FromRgb(0x00,0xFF,0x00), 
            Color.FromRgb(0x00,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x00), 
            Color.FromRgb(0xFF,0x00,0x80), 
            Color.FromRgb(0x80,0xFF,0x80), 
            Color.FromRgb(0x80,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x80), 

            Color.FromRgb(0xFF,0x00,0x00), 
            Color.FromRgb(0x00,0xFF,0x00), 
            Color.FromRgb(0x00,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x00), 
            Color.FromRgb(0xFF,0x00,0x80), 
            Color.FromRgb(0x80,0xFF,0x80), 
            Color.FromRgb(0x80,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x80), 

            Color.FromRgb(0xFF,0x00,0x00), 
            Color.FromRgb(0x00,0xFF,0x00), 
            Color.FromRgb(0x00,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x00), 
            Color.FromRgb(0xFF,0x00,0x80), 
            Color.FromRgb(0x80,0xFF,0x80), 
            Color.FromRgb(0x80,0xFF,0xFF), 
            Color.FromRgb(0xFF,0xFF,0x80), 

            Color.FromRgb(0xFF,0x00,0x00), 
            Color.FromRgb(0x00,0xFF,0x00)
        };

        // 色設定の変更
        UInt32 m_nColorChanged;
        #endregion

        /// <summary>
        /// Runs once, when m_instance is initialised. Missing keys fall back to the defaults shown.
        /// If an exception occurs it is logged, and the remaining fields keep the values read so
        /// far or their type defaults. SetQDispMode is used instead of assigning the field, so the
        /// loaded mode is written back and the counter starts at 1.
        /// </summary>
        EQSettings()
        {
            try
            {
                m_sImportDirName = ProfileHelper.GetProfileString(m_sAppName, m_sKeyName, "ImportDirName", string.Empty);
                m_nLastSelectedImportType = Convert.ToInt32(ProfileHelper.GetProfileUInt(m_sAppName, m_sKeyName,
                    "LastSelectedImportType", 0));

                m_bFreqIncrementsFine = ProfileHelper.GetProfileUInt(m_sAppName, m_sKeyName, "FreqIncFine", 1) != 0;

                bool bGainIncfine = ProfileHelper.GetProfileUInt(m_sAppName, m_sKeyName, "GainInc", 1) != 0;
                m_bGainIncrements = bGainIncfine ? 0.1 : 0.5;

                QDispMode qMode = (QDispMode)ProfileHelper.GetProfileInt(m_sAppName, m_sKeyName, "QDispMode", 0);
                SetQDispMode(qMode);
                m_bEnableTD1 = ProfileHelper.GetProfileUInt(m_sAppName, m_sKeyName, "EnableTD1", 1) != 0;
                m_bEnableCSV = ProfileHelper.GetProfileUInt(m_sAppName, m_sKeyName, "EnableCSV", 1) != 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Preferences are also saved here, when the finalizer runs. Resolution, display mode,
        /// ImportDirName and LastSelectedImportType are written at once by their setters.
        /// </summary>
        ~EQSettings()
        {
            // The colours are not written here or anywhere in this class, so SetColor changes hold
            // only in memory.
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "FreqIncFine", m_bFreqIncrementsFine ? "1" : "0");
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "GainInc", m_bGainIncrements == 0.1 ? "1" : "0");
            ProfileHelper.WriteProfileInt(m_sAppName, m_sKeyName, "QDispMode", (int)m_nQDispMode);
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "EnableTD1", m_bEnableTD1 ? "1" : "0");
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "EnableCSV", m_bEnableCSV ? "1" : "0");
        }

        #region Property
        /// <summary>
        /// 周波数スライダのFineSETTING
        /// </summary>
        public bool IsFreqIncrementsFine
        {
            get { return m_bFreqIncrementsFine; }
        }

        /// <summary>
        /// ゲインスライダのFineSETTING
        /// </summary>
        public double IsGainIncrements
        {
            get { return m_bGainIncrements; }
        }

        /// <summary>
        /// 色設定の変更カウンタ
        /// </summary>
        public UInt32 ColorChanged
        {
            get { return m_nColorChanged; }
        }

        /// <summary>
        /// インポート元フォルダ
        /// </summary>
        public string ImportDirName
        {
            get { return m_sImportDirName; }
            // Each assignment writes straight to the profile, even when the value is unchanged.
            set
            {
                m_sImportDirName = value;
                ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "ImportDirName", m_sImportDirName);
            }
        }

        /// <summary>
        /// 最後に選択したインポート形式
        /// </summary>
        public int LastSelectedImportType
        {
            get { return m_nLastSelectedImportType; }
            set
            {
                m_nLastSelectedImportType = value;
                // Written as a string; the constructor reads it back with GetProfileUInt.
                ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "LastSelectedImportType", m_nLastSelectedImportType.ToString());
            }
        }

        public bool IsEnableTD1
        {
            get { return m_bEnableTD1; }
        }

        public bool IsEnableCSV
        {
            get { return m_bEnableCSV; }
        }
        #endregion

        #region Method
        /// <summary>
        /// The instance is created along with the class's static fields, before this returns.
        /// </summary>
        public static EQSettings GetInstance()
        {
            return m_instance;
        }

        public void GetResolution(ref bool bIsFineFreq, ref bool bIsFineGain)
        {
            bIsFineFreq = m_bFreqIncrementsFine;
            // Exact comparison works because the field only ever holds the literal 0.1 or 0.5.
            bIsFineGain = (m_bGainIncrements == 0.1) ? true : false;
        }

        /// <summary>
        /// 周波数スライダ/ゲインスライダのFineSETTING
        /// </summary>
        public void SetResolution(bool bIsFineFreq, bool bIsFineGain)
        {
            m_bFreqIncrementsFine = bIsFineFreq;
            m_bGainIncrements = bIsFineGain ? 0.1 : 0.5;
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "FreqIncFine", m_bFreqIncrementsFine ? "1" : "0");
            ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "GainInc", m_bGainIncrements == 0.1 ? "1" : "0");
        }

        /// <summary>
        /// 指定チャンネルの表示形態設定を返す
        /// </summary>
        public QDispMode GetQDispMode(CHAREA nChArea, int nChannel, BOXTYPE nBoxType)
        {
            // The channel arguments are not consulted; every channel shares the one static mode.
            return m_nQDispMode;
        }

        /// <summary>
        /// 指定チャンネルの表示形態設定を設定
        /// </summary>
        public void SetQDispMode(CHAREA nChArea, int nChannel, BOXTYPE nBoxType, QDispMode newMode)
        {
            SetQDispMode(newMode);
        }

        public void SetQDispMode(QDispMode newMode)
        {
            // Raises the counter and PropertyChanged even when the mode is unchanged, so bound
            // elements refresh on every call.
            m_nQDispMode = newMode;
            ProfileHelper.WriteProfileInt(m_sAppName, m_sKeyName, "QDispMode", (int)m_nQDispMode);
            m_nDispOctaveModeChanged++;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("DispOctaveModeChanged"));
            }
        }

        /// <summary>
        /// Channels are 1-based and 34 slots exist, so channels 1 to 34 are valid and any other
        /// value throws IndexOutOfRangeException.
        /// </summary>
        public Color GetColor(int nChannel)
        {
            return m_colLine[nChannel - 1];
        }

        public void SetColor(int nChannel, Color newColor)
        {
            // The array is static and changed in place, so every later GetColor call sees the new
            // colour.
            m_colLine[nChannel - 1] = newColor;
            m_nColorChanged++;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("ColorChanged"));
            }
        }

        /// <summary>
        /// The last slot is the same one that channel 34 uses.
        /// </summary>
        public Color GetLastColor()
        {
            return m_colLine[m_colLine.Length - 1];
        }

        public void SetLastColor(Color newColor)
        {
            m_colLine[m_colLine.Length - 1] = newColor;
            m_nColorChanged++;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("ColorChanged"));
            }
        }
        #endregion

        #region Public Member Methods
        //-----------------------------------------------
        // ◆Binding ヘルパー メソッド
        //
        // 表示OCTAVE指定の変更（Ex. GraphViewやGridView）を通知するバインディングを
        // 指定したFramework要素にセットする。
        // （取得はUIの [xxxChanged]プロパティによってされる）
        // <使い方Example>
        // EQSettings.GetInstance().BindDispOctaveModeChanged(this);
        //
        public void BindDispOctaveModeChanged(FrameworkElement fwkElement)
        {
            // One-way binding from this instance's counter to the element's property.
            // NotifyOnTargetUpdated makes the element raise TargetUpdated on each change, which is
            // how it learns of a new mode.
            Binding b = new Binding("DispOctaveModeChanged");
            b.Source = this;
            b.Mode = BindingMode.OneWay;
            b.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(EQSettings.DispOctaveModeChangedProperty, b);
        }
        #endregion

        #region Public Member Methods
        //-----------------------------------------------
        // ◆Binding ヘルパー メソッド
        //
        // 色設定の変更を通知するバインディングを
        // 指定したFramework要素にセットする。
        // （取得はUIの [xxxChanged]プロパティによってされる）
        // <使い方Example>
        // EQSettings.GetInstance().BindColorChanged(this);
        //
        public void BindColorChanged(FrameworkElement fwkElement)
        {
            // Same as BindDispOctaveModeChanged, for colour changes.
            Binding b = new Binding("ColorChanged");
            b.Source = this;
            b.Mode = BindingMode.OneWay;
            b.NotifyOnTargetUpdated = true;
            fwkElement.SetBinding(EQSettings.ColorChangedProperty, b);
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised only by SetQDispMode, SetColor and SetLastColor, each time with the name of its
        /// counter property.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
