namespace MELDARIA.SettingWindow.Properties {
    using System;
    
    
    /// <summary>
    ///   強類型資源類別，用以查詢當地語系化的文字等等。
    /// </summary>
    // 這個類別是自動的由 StronglyTypedResourceBuilder
    // 利用 ResGen 或 Visual Studio 這類的工具所產生的類別。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (利用 /str 選項) 或重建您的 VS 專案。
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別所使用的快取的 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MELDARIA.SettingWindow.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對象
        ///   是使用這個強類型資源類別的所有資源查閱。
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
        ///   查詢類似 Administrator Logon 的當地語系化字串。
        /// </summary>
        public static string AdministratorLogon {
            get {
                return ResourceManager.GetString("AdministratorLogon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 All Mute 的當地語系化字串。
        /// </summary>
        public static string AllMute {
            get {
                return ResourceManager.GetString("AllMute", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 All Mute(AM) 的當地語系化字串。
        /// </summary>
        public static string AllMute_A {
            get {
                return ResourceManager.GetString("AllMute_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Aux Communication baud rate 的當地語系化字串。
        /// </summary>
        public static string AuxCommBaudrate {
            get {
                return ResourceManager.GetString("AuxCommBaudrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Aux Communication setting 的當地語系化字串。
        /// </summary>
        public static string AuxCommSetting {
            get {
                return ResourceManager.GetString("AuxCommSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Aux [dB]/Dial-It Fine Gain 的當地語系化字串。
        /// </summary>
        public static string AuxFineGainHeader {
            get {
                return ResourceManager.GetString("AuxFineGainHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Fine gain  [dB] 的當地語系化字串。
        /// </summary>
        public static string AuxFineGainText {
            get {
                return ResourceManager.GetString("AuxFineGainText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Ignore 的當地語系化字串。
        /// </summary>
        public static string AuxNoUseFineGain {
            get {
                return ResourceManager.GetString("AuxNoUseFineGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 RS-232 連接埠 的當地語系化字串。
        /// </summary>
        public static string AuxSerialPort {
            get {
                return ResourceManager.GetString("AuxSerialPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 TCP/IP Port 的當地語系化字串。
        /// </summary>
        public static string AuxTCPIPPort {
            get {
                return ResourceManager.GetString("AuxTCPIPPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Aux Communication (TCP/IP) on This Device uses port TCP 20000 to 20009 and UDP 1024 to 1025. The Console User Interface uses port TCP 20000 or above to communicate with this device. 的當地語系化字串。
        /// </summary>
        public static string AuxTCPPortRange {
            get {
                return ResourceManager.GetString("AuxTCPPortRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Live Fine gain [dB]  / Dial-It Entry 的當地語系化字串。
        /// </summary>
        public static string AuxUseFineGain {
            get {
                return ResourceManager.GetString("AuxUseFineGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Aux Communication Port 的當地語系化字串。
        /// </summary>
        public static string AuxUsingPort {
            get {
                return ResourceManager.GetString("AuxUsingPort", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Break(BA) 的當地語系化字串。
        /// </summary>
        public static string Break_A {
            get {
                return ResourceManager.GetString("Break_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Bundle Matrix (Multcast) 的當地語系化字串。
        /// </summary>
        public static string BundleMulticast {
            get {
                return ResourceManager.GetString("BundleMulticast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bundle 的當地語系化字串。
        /// </summary>
        public static string BundleNumber {
            get {
                return ResourceManager.GetString("BundleNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Bundle Matrix (Unicast) 的當地語系化字串。
        /// </summary>
        public static string BundleUnicast {
            get {
                return ResourceManager.GetString("BundleUnicast", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Latch(LC) 的當地語系化字串。
        /// </summary>
        public static string C_Latch_A {
            get {
                return ResourceManager.GetString("C_Latch_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 On(MK) 的當地語系化字串。
        /// </summary>
        public static string C_Make_A {
            get {
                return ResourceManager.GetString("C_Make_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 ON(OC) 的當地語系化字串。
        /// </summary>
        public static string C_Momentary_A {
            get {
                return ResourceManager.GetString("C_Momentary_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Pulse(PL) 的當地語系化字串。
        /// </summary>
        public static string C_Pulse_A {
            get {
                return ResourceManager.GetString("C_Pulse_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Cancel 的當地語系化字串。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Channel On/Off(CH) 的當地語系化字串。
        /// </summary>
        public static string ChannelOnOff_A {
            get {
                return ResourceManager.GetString("ChannelOnOff_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 CobraNet Bit Latency mode setting 的當地語系化字串。
        /// </summary>
        public static string CobraNetBitLatency {
            get {
                return ResourceManager.GetString("CobraNetBitLatency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Bundle Matrix 的當地語系化字串。
        /// </summary>
        public static string CobraNetBundleMatrix {
            get {
                return ResourceManager.GetString("CobraNetBundleMatrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Bundle Matrix setting 的當地語系化字串。
        /// </summary>
        public static string CobraNetBundleMatrixSetting {
            get {
                return ResourceManager.GetString("CobraNetBundleMatrixSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Bundle setting 的當地語系化字串。
        /// </summary>
        public static string CobraNetBundleSetting {
            get {
                return ResourceManager.GetString("CobraNetBundleSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Input A 的當地語系化字串。
        /// </summary>
        public static string CobraNetInputA {
            get {
                return ResourceManager.GetString("CobraNetInputA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Input B 的當地語系化字串。
        /// </summary>
        public static string CobraNetInputB {
            get {
                return ResourceManager.GetString("CobraNetInputB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Output A 的當地語系化字串。
        /// </summary>
        public static string CobraNetOutputA {
            get {
                return ResourceManager.GetString("CobraNetOutputA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 CobraNet Output B 的當地語系化字串。
        /// </summary>
        public static string CobraNetOutputB {
            get {
                return ResourceManager.GetString("CobraNetOutputB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Console ID 的當地語系化字串。
        /// </summary>
        public static string ConsoleID {
            get {
                return ResourceManager.GetString("ConsoleID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 It is valid only when &quot;Detect&quot; is selected.
        ///The Console will send link message to the device if 1kHz signal is not detected over 2 seconds. 的當地語系化字串。
        /// </summary>
        public static string ConsoleSelMoniLinkMessage {
            get {
                return ResourceManager.GetString("ConsoleSelMoniLinkMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Console Link Monitoring Setting 的當地語系化字串。
        /// </summary>
        public static string ConsoleSelMoniLinkSetting {
            get {
                return ResourceManager.GetString("ConsoleSelMoniLinkSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Console Link Monitoring 的當地語系化字串。
        /// </summary>
        public static string ConsoleSelMoniLinkUse {
            get {
                return ResourceManager.GetString("ConsoleSelMoniLinkUse", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Console Switch(CS) 的當地語系化字串。
        /// </summary>
        public static string ConsoleSwitch_A {
            get {
                return ResourceManager.GetString("ConsoleSwitch_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Conductor Priority 的當地語系化字串。
        /// </summary>
        public static string CP_ConductorPriority {
            get {
                return ResourceManager.GetString("CP_ConductorPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Default 的當地語系化字串。
        /// </summary>
        public static string CP_Default {
            get {
                return ResourceManager.GetString("CP_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Highest 的當地語系化字串。
        /// </summary>
        public static string CP_Highest {
            get {
                return ResourceManager.GetString("CP_Highest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Lowest 的當地語系化字串。
        /// </summary>
        public static string CP_Lowest {
            get {
                return ResourceManager.GetString("CP_Lowest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Never be a conductor 的當地語系化字串。
        /// </summary>
        public static string CP_NeverConduct {
            get {
                return ResourceManager.GetString("CP_NeverConduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Priority 的當地語系化字串。
        /// </summary>
        public static string CP_Priority {
            get {
                return ResourceManager.GetString("CP_Priority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Value 的當地語系化字串。
        /// </summary>
        public static string CP_Value {
            get {
                return ResourceManager.GetString("CP_Value", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Enable User Level 的當地語系化字串。
        /// </summary>
        public static string EnableUserLevel {
            get {
                return ResourceManager.GetString("EnableUserLevel", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Error Status(LA) 的當地語系化字串。
        /// </summary>
        public static string ErrorStatus_A {
            get {
                return ResourceManager.GetString("ErrorStatus_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Fader Layer 的當地語系化字串。
        /// </summary>
        public static string F_FaderLayer {
            get {
                return ResourceManager.GetString("F_FaderLayer", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Fader Layer(SL) 的當地語系化字串。
        /// </summary>
        public static string F_FaderLayer_A {
            get {
                return ResourceManager.GetString("F_FaderLayer_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Key Lock 的當地語系化字串。
        /// </summary>
        public static string F_KeyLock {
            get {
                return ResourceManager.GetString("F_KeyLock", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Key Lock(KL) 的當地語系化字串。
        /// </summary>
        public static string F_KeyLock_A {
            get {
                return ResourceManager.GetString("F_KeyLock_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Memory Store 的當地語系化字串。
        /// </summary>
        public static string F_MemoryStore {
            get {
                return ResourceManager.GetString("F_MemoryStore", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Memory Store(SA) 的當地語系化字串。
        /// </summary>
        public static string F_MemoryStore_A {
            get {
                return ResourceManager.GetString("F_MemoryStore_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Function Setting 的當地語系化字串。
        /// </summary>
        public static string FUNCTION_SETTING {
            get {
                return ResourceManager.GetString("FUNCTION_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Control 的當地語系化字串。
        /// </summary>
        public static string H_Control {
            get {
                return ResourceManager.GetString("H_Control", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Function 的當地語系化字串。
        /// </summary>
        public static string H_Function {
            get {
                return ResourceManager.GetString("H_Function", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Name 的當地語系化字串。
        /// </summary>
        public static string H_Name {
            get {
                return ResourceManager.GetString("H_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 No. 的當地語系化字串。
        /// </summary>
        public static string H_No {
            get {
                return ResourceManager.GetString("H_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Parameter 的當地語系化字串。
        /// </summary>
        public static string H_Parameter {
            get {
                return ResourceManager.GetString("H_Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Position 的當地語系化字串。
        /// </summary>
        public static string H_Position {
            get {
                return ResourceManager.GetString("H_Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Selection 的當地語系化字串。
        /// </summary>
        public static string H_Selection {
            get {
                return ResourceManager.GetString("H_Selection", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 LED Control(LD) 的當地語系化字串。
        /// </summary>
        public static string LEDControl_A {
            get {
                return ResourceManager.GetString("LEDControl_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Mke(MK) 的當地語系化字串。
        /// </summary>
        public static string Make_A {
            get {
                return ResourceManager.GetString("Make_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Memory(ME) 的當地語系化字串。
        /// </summary>
        public static string Memory_A {
            get {
                return ResourceManager.GetString("Memory_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Online setting is disabled 的當地語系化字串。
        /// </summary>
        public static string MES_ONLINE_DISABLE {
            get {
                return ResourceManager.GetString("MES_ONLINE_DISABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Now it is not allowed to change &quot;Fader layer&quot; function to &quot;Recall&quot;.
        ///Therefore, the recall operation no affects the fader layer.
        ///Change the fader layer function after disable &quot;Recall&quot; attribute. 的當地語系化字串。
        /// </summary>
        public static string MES_UNCHANGEABLE_FADERLAYERRECALL {
            get {
                return ResourceManager.GetString("MES_UNCHANGEABLE_FADERLAYERRECALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Module Switching 的當地語系化字串。
        /// </summary>
        public static string ModuleSwitching_A {
            get {
                return ResourceManager.GetString("ModuleSwitching_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Monitor Clear(CL) 的當地語系化字串。
        /// </summary>
        public static string MonitorClear_A {
            get {
                return ResourceManager.GetString("MonitorClear_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 None(NO) 的當地語系化字串。
        /// </summary>
        public static string None_A {
            get {
                return ResourceManager.GetString("None_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 OK 的當地語系化字串。
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Password 的當地語系化字串。
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Confirm Password 的當地語系化字串。
        /// </summary>
        public static string PasswordConfirm {
            get {
                return ResourceManager.GetString("PasswordConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Administrator Password 的當地語系化字串。
        /// </summary>
        public static string PasswordEnter {
            get {
                return ResourceManager.GetString("PasswordEnter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Password Setting 的當地語系化字串。
        /// </summary>
        public static string PasswordSetting {
            get {
                return ResourceManager.GetString("PasswordSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Password size limit between 4 to 12 characters. 的當地語系化字串。
        /// </summary>
        public static string PasswordSize {
            get {
                return ResourceManager.GetString("PasswordSize", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Protect High 的當地語系化字串。
        /// </summary>
        public static string ProtectHigh {
            get {
                return ResourceManager.GetString("ProtectHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Protect Low 的當地語系化字串。
        /// </summary>
        public static string ProtectLow {
            get {
                return ResourceManager.GetString("ProtectLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Protect Mid 的當地語系化字串。
        /// </summary>
        public static string ProtectMid {
            get {
                return ResourceManager.GetString("ProtectMid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Protect Off 的當地語系化字串。
        /// </summary>
        public static string ProtectOff {
            get {
                return ResourceManager.GetString("ProtectOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Restricted Settings 的當地語系化字串。
        /// </summary>
        public static string RestrictedSettings {
            get {
                return ResourceManager.GetString("RestrictedSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Change Safe 的當地語系化字串。
        /// </summary>
        public static string SecurityChangeSafe {
            get {
                return ResourceManager.GetString("SecurityChangeSafe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Name 的當地語系化字串。
        /// </summary>
        public static string SecurityName {
            get {
                return ResourceManager.GetString("SecurityName", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Security Setting 的當地語系化字串。
        /// </summary>
        public static string SecuritySetting {
            get {
                return ResourceManager.GetString("SecuritySetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Store Safe 的當地語系化字串。
        /// </summary>
        public static string SecurityStore {
            get {
                return ResourceManager.GetString("SecurityStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Unit Safe 的當地語系化字串。
        /// </summary>
        public static string SecurityUnit {
            get {
                return ResourceManager.GetString("SecurityUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Sync mode setting 的當地語系化字串。
        /// </summary>
        public static string SyncModeSetting {
            get {
                return ResourceManager.GetString("SyncModeSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 ThroughOut(TO) 的當地語系化字串。
        /// </summary>
        public static string ThroughOut_A {
            get {
                return ResourceManager.GetString("ThroughOut_A", resourceCulture);
            }
        }

        /// <summary>
        ///   查詢類似 Volumn Up/Down(VR) 的當地語系化字串。
        /// </summary>
        public static string VolumeUpDown_A {
            get {
                return ResourceManager.GetString("VolumeUpDown_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Word Clock Signal 的當地語系化字串。
        /// </summary>
        public static string WordClockSignal {
            get {
                return ResourceManager.GetString("WordClockSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Break 的當地語系化字串。
        /// </summary>
        public static string Break {
            get {
                return ResourceManager.GetString("Break", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Latch 的當地語系化字串。
        /// </summary>
        public static string C_Latch {
            get {
                return ResourceManager.GetString("C_Latch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 On 的當地語系化字串。
        /// </summary>
        public static string C_Make {
            get {
                return ResourceManager.GetString("C_Make", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 ON 的當地語系化字串。
        /// </summary>
        public static string C_Momentary {
            get {
                return ResourceManager.GetString("C_Momentary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Pulse 的當地語系化字串。
        /// </summary>
        public static string C_Pulse {
            get {
                return ResourceManager.GetString("C_Pulse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Channel On/Off 的當地語系化字串。
        /// </summary>
        public static string ChannelOnOff {
            get {
                return ResourceManager.GetString("ChannelOnOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Console Switch 的當地語系化字串。
        /// </summary>
        public static string ConsoleSwitch {
            get {
                return ResourceManager.GetString("ConsoleSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Error Status 的當地語系化字串。
        /// </summary>
        public static string ErrorStatus {
            get {
                return ResourceManager.GetString("ErrorStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 LED Control 的當地語系化字串。
        /// </summary>
        public static string LEDControl {
            get {
                return ResourceManager.GetString("LEDControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Make 的當地語系化字串。
        /// </summary>
        public static string Make {
            get {
                return ResourceManager.GetString("Make", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Memory 的當地語系化字串。
        /// </summary>
        public static string Memory {
            get {
                return ResourceManager.GetString("Memory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Module Switching 的當地語系化字串。
        /// </summary>
        public static string ModuleSwitching {
            get {
                return ResourceManager.GetString("ModuleSwitching", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 None 的當地語系化字串。
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 ThroughOut 的當地語系化字串。
        /// </summary>
        public static string ThroughOut {
            get {
                return ResourceManager.GetString("ThroughOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Volume Down 的當地語系化字串。
        /// </summary>
        public static string VolumeDown {
            get {
                return ResourceManager.GetString("VolumeDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Volume Up 的當地語系化字串。
        /// </summary>
        public static string VolumeUp {
            get {
                return ResourceManager.GetString("VolumeUp", resourceCulture);
            }
        }
    }
}
