/*
 * Per-window layout settings kept in a profile store through ProfileHelper. The section name comes
 * from ProfileHelper.GetAppPath without its extension, and keys sit under "ViewSettings\<kind>".
 * Position values are stored under a further "ViewLocation" subkey, and all other state directly
 * under the kind key. The constructor loads every value through the property setters, so each
 * loaded or default value is written straight back to the store. After that, every assignment
 * writes at once. Visible, DockState, ViewBoxState, WindowState and, for ConsoleLevelMonitor,
 * Splitter also raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 画面情報を保持するクラス
    /// </summary>
    public class ViewPARAM : INotifyPropertyChanged
    {
        /// <summary>
        /// コンフィグファイルのRootキー名称
        /// </summary>
        private const string m_sKeyName = "ViewSettings";
        /// <summary>
        /// アプリケーション名称
        /// </summary>
        private static readonly string m_sAppName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
        /// <summary>
        /// プロパティ変更通知イベントハンドラデリゲート
        /// </summary>
        private PropertyChangedEventHandler __PropertyChanged;

        #region 画面場所情報のメンバ変数
        /// <summary>
        /// 高さ（pixel）
        /// </summary>
        private int m_height;
        /// <summary>
        /// 幅（pixel）
        /// </summary>
        private int m_width;
        /// <summary>
        /// 左端位置（pixel）
        /// </summary>
        private int m_left;
        /// <summary>
        /// 上端位置（pixel）
        /// </summary>
        private int m_top;
        #endregion

        #region 画面ドッキング情報のメンバ変数
        /// <summary>
        /// 画面の表示状態
        /// </summary>
        private bool m_bVisible;
        /// <summary>
        /// マトリクスパネルのドッキング状態
        /// </summary>
        private bool m_bDockState;
        /// <summary>
        /// マトリクスパネルの高さ
        /// </summary>
        private int m_nDockHeight;
        /// <summary>
        /// 表示幅拡大状態
        /// </summary>
        private bool m_bViewBoxState;
        /// <summary>
        /// マトリクスパネルの置き位置状態（false：上、true：下）＜レベルモニタ画面固有＞
        /// </summary>
        private bool m_bSplitter;
        /// <summary>
        /// マトリクスパネルの置き位置が下のときの下端からの高さ＜レベルモニタ画面固有＞
        /// </summary>
        private int m_nSplitterLowerHeight;
        /// <summary>
        /// 最小化、最大化、通常表示の状態
        /// </summary>
        private WindowState m_nWindowState;
        #endregion

        #region 画面場所情報キー名称のメンバ変数
        /// <summary>
        /// 画面場所キー名称
        /// </summary>
        private string m_sViewLocationKeyName;
        /// <summary>
        /// 画面種別キー名称
        /// </summary>
        private string m_sViewKindKeyName;
        #endregion

        /// <summary>
        /// 画面情報オブジェクトを生成する
        /// </summary>
        /// <param name="nViewKind">画面種別</param>
        /// <param name="rectInitParam">設定ファイルから読み込めなかったときのデフォルト値</param>
        public ViewPARAM(ViewKind nViewKind, Rectangle rectInitParam)
        {
            // ViewKind must be set first, because both key names are built from its ToString and
            // the Splitter and SplitterLowerHeight setters test it.
            ViewKind = nViewKind;
            // For ViewKind.Monitor this gives "ViewSettings\Monitor" and then
            // "ViewSettings\Monitor\ViewLocation" for the location key.
            m_sViewKindKeyName = string.Format("{0}\\{1}", m_sKeyName, ViewKind.ToString());
            m_sViewLocationKeyName = string.Format("{0}\\{1}", m_sViewKindKeyName, "ViewLocation");
            // 表示位置
            Height = ProfileHelper.GetProfileInt(m_sAppName, m_sViewLocationKeyName, "Height", rectInitParam.Height);
            // Each position value falls back to the matching member of rectInitParam when the
            // store has none. The setter writes the result back, so all four position entries are
            // written during construction.
            Width = ProfileHelper.GetProfileInt(m_sAppName, m_sViewLocationKeyName, "Width", rectInitParam.Width);
            Left = ProfileHelper.GetProfileInt(m_sAppName, m_sViewLocationKeyName, "Left", rectInitParam.Left);
            Top = ProfileHelper.GetProfileInt(m_sAppName, m_sViewLocationKeyName, "Top", rectInitParam.Top);

            // LANVEMEX, Contents, Unit, Memory, Monitor and AllMuteView start visible when no stored value
            // is found, and every other kind starts hidden. Convert.ToBoolean treats any non-zero
            // stored number as true.
            switch (nViewKind)
            {
                case ViewKind.LANVEMEX:
                case ViewKind.Contents:
                case ViewKind.Unit:
                case ViewKind.Memory:
                case ViewKind.Monitor:
                case ViewKind.AllMuteView:
                    // 画面表示状態
                    Visible = Convert.ToBoolean(ProfileHelper.GetProfileUInt(m_sAppName, m_sViewKindKeyName, "Visible", 1));
                    break;
                default:
                    // 画面表示状態
                    Visible = Convert.ToBoolean(ProfileHelper.GetProfileUInt(m_sAppName, m_sViewKindKeyName, "Visible", 0));
                    break;
            }

            // Docking values are read only for Contents and ConsoleLevelMonitor. Their defaults are
            // docked, DockHeight 320 and ViewBoxState off.
            if (nViewKind == ViewKind.Contents || nViewKind == ViewKind.ConsoleLevelMonitor)
            {
                // マトリクスパネルのドッキング状態
                DockState = Convert.ToBoolean(ProfileHelper.GetProfileUInt(m_sAppName, m_sViewKindKeyName, "DockState", 1));
                // マトリクスパネルの高さ
                DockHeight = ProfileHelper.GetProfileInt(m_sAppName, m_sViewKindKeyName, "DockHeight", 320);
                // 表示幅拡大状態
                ViewBoxState = Convert.ToBoolean(ProfileHelper.GetProfileUInt(m_sAppName, m_sViewKindKeyName, "ViewBoxState", 0));
            }
            else
            {
                // These fixed values still pass through the setters, so every other kind also gets
                // DockState, DockHeight and ViewBoxState entries written as 0. DockState and
                // ViewBoxState raise PropertyChanged here too.
                DockState = false;
                DockHeight = 0;
                ViewBoxState = false;
            }

            // The ConsoleLevelMonitor defaults are the panel on top (Splitter false) and a lower
            // height of 30.
            if (nViewKind == ViewKind.ConsoleLevelMonitor)
            {
                // マトリクスパネルの置き位置状態
                Splitter = Convert.ToBoolean(ProfileHelper.GetProfileUInt(m_sAppName, m_sViewKindKeyName, "Splitter", 0));
                // マトリクスパネルの置き位置が下のときの下端からの高さ
                SplitterLowerHeight = ProfileHelper.GetProfileInt(m_sAppName, m_sViewKindKeyName, "SplitterLowerHeight", 30);
            }
            else
            {
                // For kinds other than ConsoleLevelMonitor these setters change only the field and write
                // nothing.
                Splitter = false;
                SplitterLowerHeight = 0;
            }
            // 最小化、最大化、通常表示の状態を取得
            WindowState = (WindowState)ProfileHelper.GetProfileInt(m_sAppName, m_sViewKindKeyName, "WindowState", 0);
        }

        /// <summary>
        /// 画面種別
        /// 生成後に変更できない
        /// </summary>
        public ViewKind ViewKind
        {
            // Assigned only in the constructor, so the key names computed there always match this
            // value.
            get;
            private set;
        }

        #region 画面場所情報のプロパティ
        /// <summary>
        /// 画面高さを取得する／設定する
        /// </summary>
        public int Height
        {
            get { return m_height; }
            set
            {
                // Every assignment writes to the store, even with an unchanged value. Height,
                // Width, Left and Top raise no PropertyChanged, so bindings on them are not
                // refreshed when code changes them.
                m_height = value;
                ProfileHelper.WriteProfileInt(m_sAppName, m_sViewLocationKeyName, "Height", m_height);
            }
        }
        /// <summary>
        /// 画面幅を取得する／設定する
        /// </summary>
        public int Width
        {
            get { return m_width; }
            set
            {
                // Same pattern as Height: stored at once, with no notification.
                m_width = value;
                ProfileHelper.WriteProfileInt(m_sAppName, m_sViewLocationKeyName, "Width", m_width);
            }
        }
        /// <summary>
        /// 画面左端位置を取得する／設定する
        /// </summary>
        public int Left
        {
            get { return m_left; }
            set
            {
                m_left = value;
                ProfileHelper.WriteProfileInt(m_sAppName, m_sViewLocationKeyName, "Left", m_left);
            }
        }
        /// <summary>
        /// 画面上端位置を取得する／設定する
        /// </summary>
        public int Top
        {
            get { return m_top; }
            set
            {
                m_top = value;
                ProfileHelper.WriteProfileInt(m_sAppName, m_sViewLocationKeyName, "Top", m_top);
            }
        }
        #endregion

        #region 画面ドッキング情報のプロパティ
        /// <summary>
        /// 表示状態を取得する／設定する
        /// </summary>
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                // Booleans are stored as the strings "1" or "0". The constructor reads them back
                // with GetProfileUInt and Convert.ToBoolean, so true round-trips as 1.
                ProfileHelper.WriteProfileString(m_sAppName, m_sViewKindKeyName, "Visible", Convert.ToInt32(m_bVisible).ToString());
                // Raised through the private delegate that the custom PropertyChanged accessors
                // maintain.
                if (this.__PropertyChanged != null)
                {
                    this.__PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }
        /// <summary>
        /// マトリクスパネルのドッキング状態を取得する／設定する
        /// </summary>
        public bool DockState
        {
            get { return m_bDockState; }
            set
            {
                m_bDockState = value;
                ProfileHelper.WriteProfileString(m_sAppName, m_sViewKindKeyName, "DockState", Convert.ToInt32(m_bDockState).ToString());
                if (this.__PropertyChanged != null)
                {
                    this.__PropertyChanged(this, new PropertyChangedEventArgs("DockState"));
                }
            }
        }
        /// <summary>
        /// マトリクスパネルの高さを取得する／設定する
        /// </summary>
        public int DockHeight
        {
            get { return m_nDockHeight; }
            set
            {
                m_nDockHeight = value;
                // Stored without notification, unlike DockState, so only code that reads
                // DockHeight sees the new value.
                ProfileHelper.WriteProfileInt(m_sAppName, m_sViewKindKeyName, "DockHeight", m_nDockHeight);
            }
        }
        /// <summary>
        /// 表示幅拡大状態を取得する／設定する
        /// </summary>
        public bool ViewBoxState
        {
            get { return m_bViewBoxState; }
            set
            {
                m_bViewBoxState = value;
                ProfileHelper.WriteProfileString(m_sAppName, m_sViewKindKeyName, "ViewBoxState", Convert.ToInt32(m_bViewBoxState).ToString());
                if (this.__PropertyChanged != null)
                {
                    this.__PropertyChanged(this, new PropertyChangedEventArgs("ViewBoxState"));
                }
            }
        }
        /// <summary>
        /// マトリクスパネルの置き位置状態を取得する／設定する［レベルモニタ画面固有］
        /// （true：下、false：上）
        /// </summary>
        public bool Splitter
        {
            get { return m_bSplitter; }
            set
            {
                m_bSplitter = value;
                // The field is always updated, but it is persisted and notified only for a
                // ConsoleLevelMonitor window.
                if (ViewKind == ViewKind.ConsoleLevelMonitor)
                {
                    ProfileHelper.WriteProfileString(m_sAppName, m_sViewKindKeyName, "Splitter", Convert.ToInt32(m_bSplitter).ToString());
                    // プロパティ変更時ダーティフラグを更新
                    if (this.__PropertyChanged != null)
                    {
                        this.__PropertyChanged(this, new PropertyChangedEventArgs("Splitter"));
                    }
                }
            }
        }
        /// <summary>
        /// マトリクスパネルの置き位置が下のときの下端からの高さを取得する／設定する
        /// </summary>
        public int SplitterLowerHeight
        {
            get { return m_nSplitterLowerHeight; }
            set
            {
                m_nSplitterLowerHeight = value;
                // Persisted only for ConsoleLevelMonitor, and never notified.
                if (ViewKind == ViewKind.ConsoleLevelMonitor)
                {
                    ProfileHelper.WriteProfileInt(m_sAppName, m_sViewKindKeyName, "SplitterLowerHeight", m_nSplitterLowerHeight);
                }
            }
        }
        /// <summary>
        /// 最小化、最大化、通常表示の状態を取得する／設定する
        /// </summary>
        public WindowState WindowState
        {
            get { return m_nWindowState; }
            set
            {
                m_nWindowState = value;
                // Stored as the numeric WindowState value (Normal 0, Minimized 1, Maximized 2).
                // The constructor casts the stored int back, and its default 0 gives Normal.
                ProfileHelper.WriteProfileString(m_sAppName, m_sViewKindKeyName, "WindowState", Convert.ToInt32(m_nWindowState).ToString());
                if (this.__PropertyChanged != null)
                {
                    this.__PropertyChanged(this, new PropertyChangedEventArgs("WindowState"));
                }
            }
        }
        #endregion

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // MethodImplOptions.Synchronized locks on the instance, so adding and removing
            // handlers from several threads does not lose subscriptions.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.__PropertyChanged += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.__PropertyChanged -= value;
            }
        }
    }
}
