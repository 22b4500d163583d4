namespace MELDARIA.LANVEMEXUnitConfig.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MELDARIA.LANVEMEXUnitConfig.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをすべて
        ///   オーバーライドします。現在のスレッドの CurrentUICulture プロパティは、作成されたリソースのすべてに同じ文化を割り当てます
        ///   このリソース クラスを使用してルックアップします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap BPF_SLOPE {
            get {
                object obj = ResourceManager.GetObject("BPF_SLOPE", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   BUS チャンネル に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string BUS_CHANNEL {
            get {
                return ResourceManager.GetString("BUS_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   外部バス名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string BUSNAME {
            get {
                return ResourceManager.GetString("BUSNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   外部バス数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string BUSNUMBER {
            get {
                return ResourceManager.GetString("BUSNUMBER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   外部バス数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string BUSSETTING {
            get {
                return ResourceManager.GetString("BUSSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定の保存(512Mbyte) に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CHANGESAFE {
            get {
                return ResourceManager.GetString("CHANGESAFE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   512Mbyteを使用する に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CHANGESAFEENABLE {
            get {
                return ResourceManager.GetString("CHANGESAFEENABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   チャンネル設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CHANNELSETTING {
            get {
                return ResourceManager.GetString("CHANNELSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   チャンネル使用数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CHANNELUSE {
            get {
                return ResourceManager.GetString("CHANNELUSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   COBRA Net A に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string COBRA_A {
            get {
                return ResourceManager.GetString("COBRA_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   COBRA Net B に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string COBRA_B {
            get {
                return ResourceManager.GetString("COBRA_B", resourceCulture);
            }
        }
        
        /// <summary>
        ///   COBRA Net端子での転送チャンネルの設定は「コブラネット設定」から行って下さい。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string COBRAADVICE {
            get {
                return ResourceManager.GetString("COBRAADVICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コブラネット使用数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string COBRANETCHANNELUSE {
            get {
                return ResourceManager.GetString("COBRANETCHANNELUSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コブラネット設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string COBRANETSETTING {
            get {
                return ResourceManager.GetString("COBRANETSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}のSYNC信号をDSPでモニター出力に使用しています。
        ///SYNC信号をDSPスロットの設定からAES/TDIFに変更して下さい 
        ///に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONFIRMSYNCMMODE_MSG1 {
            get {
                return ResourceManager.GetString("CONFIRMSYNCMMODE_MSG1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}のSYNC信号をDSPでモニター出力に使用していません。
        ///SYNC信号をDSPスロットの設定からAES/TDIFに変更して下さい 
        ///に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONFIRMSYNCMMODE_MSG2 {
            get {
                return ResourceManager.GetString("CONFIRMSYNCMMODE_MSG2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SYNCモードの確認 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONFIRMSYNCMMODE_TITLE {
            get {
                return ResourceManager.GetString("CONFIRMSYNCMMODE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コンソールID番号 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONSOLEID {
            get {
                return ResourceManager.GetString("CONSOLEID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コンソール設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONSOLESETTING {
            get {
                return ResourceManager.GetString("CONSOLESETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コントロール に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string CONTROL {
            get {
                return ResourceManager.GetString("CONTROL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DSP１ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DSP1 {
            get {
                return ResourceManager.GetString("DSP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DSP２ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string DSP2 {
            get {
                return ResourceManager.GetString("DSP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Xover段数の指定が間違っています に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_COMBINATIONNUM {
            get {
                return ResourceManager.GetString("ERROR_COMBINATIONNUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたファイルを開けませんでした に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_FAILED_OPENFILE {
            get {
                return ResourceManager.GetString("ERROR_FAILED_OPENFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未対応のファイルです に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_UNSUPPORTEDFILE {
            get {
                return ResourceManager.GetString("ERROR_UNSUPPORTEDFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FBSアサイン に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FBSASSIGN {
            get {
                return ResourceManager.GetString("FBSASSIGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FBS設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FBSSETTING {
            get {
                return ResourceManager.GetString("FBSSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フィルター数設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FILTERNUMSETTING {
            get {
                return ResourceManager.GetString("FILTERNUMSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フィルターポイント に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string FILTERPOINT {
            get {
                return ResourceManager.GetString("FILTERPOINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap HPF_SLOPE {
            get {
                object obj = ResourceManager.GetObject("HPF_SLOPE", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   入力 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUT {
            get {
                return ResourceManager.GetString("INPUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力チャンネル数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUT_CHANNEL {
            get {
                return ResourceManager.GetString("INPUT_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力チャンネル選択 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUTCHANNELSEL {
            get {
                return ResourceManager.GetString("INPUTCHANNELSEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力チャンネル使用数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUTCHANNELUSE {
            get {
                return ResourceManager.GetString("INPUTCHANNELUSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力フィルターポイント選択 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUTFILTERPOINTSEL {
            get {
                return ResourceManager.GetString("INPUTFILTERPOINTSEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力モニター設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUTMONITORSETTING {
            get {
                return ResourceManager.GetString("INPUTMONITORSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string INPUTNAME {
            get {
                return ResourceManager.GetString("INPUTNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   I/O 設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string IOSETTING {
            get {
                return ResourceManager.GetString("IOSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap LPF_SLOPE {
            get {
                object obj = ResourceManager.GetObject("LPF_SLOPE", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   記憶媒体設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MEMORYSETTING {
            get {
                return ResourceManager.GetString("MEMORYSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定の保存 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MES_CHANGESAFE_CLEAR {
            get {
                return ResourceManager.GetString("MES_CHANGESAFE_CLEAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   モジュール設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MODULESETTING {
            get {
                return ResourceManager.GetString("MODULESETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///    モニター出力に入力チャンネルを出力するかは、「入力モニター設定」から行って下さい。 CUI等を選びモニター出力端子に
        ///出力する場合は、DSPで使用するSYNC信号がDigital Audio方式の30kHzであることを確認して下さい。（ACS031、ACS032、ACS033） に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MONITORINPUTADVICE {
            get {
                return ResourceManager.GetString("MONITORINPUTADVICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   モニター設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string MONITORSETTING {
            get {
                return ResourceManager.GetString("MONITORSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap MultiwayBottom {
            get {
                object obj = ResourceManager.GetObject("MultiwayBottom", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap MultiwayMid {
            get {
                object obj = ResourceManager.GetObject("MultiwayMid", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap MultiwayTop {
            get {
                object obj = ResourceManager.GetObject("MultiwayTop", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   名称設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string NAMESETTING {
            get {
                return ResourceManager.GetString("NAMESETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap None {
            get {
                object obj = ResourceManager.GetObject("None", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   出力 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUT {
            get {
                return ResourceManager.GetString("OUTPUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力チャンネル数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUT_CHANNEL {
            get {
                return ResourceManager.GetString("OUTPUT_CHANNEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力チャンネル選択 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTCHANNELSEL {
            get {
                return ResourceManager.GetString("OUTPUTCHANNELSEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力チャンネル使用数 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTCHANNELUSE {
            get {
                return ResourceManager.GetString("OUTPUTCHANNELUSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力フィルターポイント選択 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTFILTERPOINTSEL {
            get {
                return ResourceManager.GetString("OUTPUTFILTERPOINTSEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ２系列の同時出力は行わないで下さい。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTMONITORCOMMENT {
            get {
                return ResourceManager.GetString("OUTPUTMONITORCOMMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力モニター設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTMONITORSETTING {
            get {
                return ResourceManager.GetString("OUTPUTMONITORSETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string OUTPUTNAME {
            get {
                return ResourceManager.GetString("OUTPUTNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロセッサーID番号 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string PROCESSORID {
            get {
                return ResourceManager.GetString("PROCESSORID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パワーONメモリ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string PWONMEM {
            get {
                return ResourceManager.GetString("PWONMEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力・バス選択数、リンク設定を変更した場合、パワーONメモリはクリアされます。良いですか？) に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string PWONMEM_MES {
            get {
                return ResourceManager.GetString("PWONMEM_MES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パワーONメモリ設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string PWONMEM_SETTING {
            get {
                return ResourceManager.GetString("PWONMEM_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   と に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string REMAINFILTERNUM {
            get {
                return ResourceManager.GetString("REMAINFILTERNUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (Bitmap) を検索します。
        /// </summary>
        public static global::System.Drawing.Bitmap Single {
            get {
                object obj = ResourceManager.GetObject("Single", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   ステレオコンフィグ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string STEREOCONFIG {
            get {
                return ResourceManager.GetString("STEREOCONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bus Stereo に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string STEREOCONFIG_BUS {
            get {
                return ResourceManager.GetString("STEREOCONFIG_BUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Input Stereo に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string STEREOCONFIG_INPUT {
            get {
                return ResourceManager.GetString("STEREOCONFIG_INPUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Output Stereo に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string STEREOCONFIG_OUTPUT {
            get {
                return ResourceManager.GetString("STEREOCONFIG_OUTPUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   機器構成 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string UNITCONFIG {
            get {
                return ResourceManager.GetString("UNITCONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロセッサー機器名 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string UNITNAME {
            get {
                return ResourceManager.GetString("UNITNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロセッサータイプ に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string UNITTYPE {
            get {
                return ResourceManager.GetString("UNITTYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   コンソールを入力に使用する に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string USECONSOLEIN {
            get {
                return ResourceManager.GetString("USECONSOLEIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Xover段数設定 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string XOVERCOMBINATION {
            get {
                return ResourceManager.GetString("XOVERCOMBINATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Xoverスロープ特性選択 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string XOVERSLOPE {
            get {
                return ResourceManager.GetString("XOVERSLOPE", resourceCulture);
            }
        }
    }
}
