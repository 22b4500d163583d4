/*
 * Declares one shared RoutedUICommand for each application action, each built from a single string
 * used as both its text and its name, with this class as owner. The commands hold no logic of
 * their own: raising one sends CanExecute and Executed requests up the WPF element tree until a
 * CommandBinding holding the very same instance handles them. The static readonly field is
 * therefore the identity that every source and binding share, and the string only labels it.
 */
using System;
using System.Windows.Input;

namespace MELDARIA.LANVEMEX.Command
{
    /// <summary>
    /// The application's own commands: MainWindow binds them (in XAML and, for FileOpenAtStartup,
    /// in its constructor), the menus, the box buttons' context menus, the memory view and the
    /// network dialogs raise them. The menu texts are set by MainWindow from its resources.
    /// </summary>
    public static class LANVEMEXAppCommands
    {
        /// <summary>
        /// The first constructor argument is the display text and the second the name; WPF matches
        /// sources to bindings by the object, not by either string, so two commands built from the
        /// same string would still be distinct.
        /// </summary>
        public static readonly RoutedUICommand ImportUnit = new RoutedUICommand("ImportUnit", "ImportUnit", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand BoxButtonClear = new RoutedUICommand("BoxButtonClear", "BoxButtonClear", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand BoxProtection = new RoutedUICommand("BoxProtection", "BoxProtection", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ViewVisible = new RoutedUICommand("ViewVisible", "ViewVisible", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ViewFloating = new RoutedUICommand("ViewFloating", "ViewFloating", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ViewDocking = new RoutedUICommand("ViewDocking", "ViewDocking", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ViewSplitter = new RoutedUICommand("ViewSplitter", "ViewSplitter", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand AllMuteViewVisible = new RoutedUICommand("AllMuteViewVisible", "AllMuteViewVisible", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand AllMute = new RoutedUICommand("AllMute", "AllMute", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand RoutingMonitorViewVisible = new RoutedUICommand("RoutingMonitorViewVisible", "RoutingMonitorViewVisible", typeof(LANVEMEXAppCommands));
        /// <summary>
        /// Every field is its own instance, so a single Executed handler serving several commands,
        /// such as these unit commands, must tell them apart by comparing the event's Command with
        /// these fields.
        /// </summary>
        public static readonly RoutedUICommand UnitNew = new RoutedUICommand("UnitNew", "UnitNew", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand UnitDelete = new RoutedUICommand("UnitDelete", "UnitDelete", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand UnitConfig = new RoutedUICommand("UnitConfig", "UnitConfig", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand SlotInfo = new RoutedUICommand("SlotInfo", "SlotInfo", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand NameSetting = new RoutedUICommand("NameSetting", "NameSetting", typeof(LANVEMEXAppCommands));
        /// <summary>
        /// A menu item or button that names one of these commands with no binding above it in its
        /// element tree stays disabled, because CanExecute reports false when no binding answers.
        /// </summary>
        public static readonly RoutedUICommand MemoryRecall = new RoutedUICommand("MemoryRecall", "MemoryRecall", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand MemoryStore = new RoutedUICommand("MemoryStore", "MemoryStore", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand MemorySettings = new RoutedUICommand("MemorySettings", "MemorySettings", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand PrimaryMemory = new RoutedUICommand("PrimaryMemory", "PrimaryMemory", typeof(LANVEMEXAppCommands));
        /// <summary>
        /// Renaming one of these strings changes only the default text and the diagnostic name, not
        /// how the command is found; the string still shows wherever the text is not set from
        /// resources.
        /// </summary>
        public static readonly RoutedUICommand Connect = new RoutedUICommand("Connect", "Connect", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand Disconnect = new RoutedUICommand("Disconnect", "Disconnect", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand BulkTx = new RoutedUICommand("BulkTx", "BulkTx", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand BulkRx = new RoutedUICommand("BulkRx", "BulkRx", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand AutoConnect = new RoutedUICommand("AutoConnect", "AutoConnect", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand Firmware = new RoutedUICommand("Firmware", "Firmware", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand IPSetting = new RoutedUICommand("IPSetting", "IPSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand SecuritySetting = new RoutedUICommand("SecuritySetting", "SecuritySetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ChangeSafeSetting = new RoutedUICommand("ChangeSafeSetting", "ChangeSafeSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ConsoleSelMoniLink = new RoutedUICommand("ConsoleSelMoniLink", "ConsoleSelMoniLink", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ContactInput = new RoutedUICommand("ContactInput", "ContactInput", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ContactOutput = new RoutedUICommand("ContactOutput", "ContactOutput", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ContactVCA = new RoutedUICommand("ContactVCA", "ContactVCA", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand CobraBundleSetting = new RoutedUICommand("CobraBundleSetting", "CobraBundleSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand CobraBundleAllSetting = new RoutedUICommand("CobraBundleAllSetting", "CobraBundleAllSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand SyncModeSetting = new RoutedUICommand("SyncModeSetting", "SyncModeSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand AuxCommSetting = new RoutedUICommand("AuxCommSetting", "AuxCommSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ChangeFaderLayer = new RoutedUICommand("ChangeFaderLayer", "ChangeFaderLayer", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand PrimaryFaderLayer = new RoutedUICommand("PrimaryFaderLayer", "PrimaryFaderLayer", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand ConsoleSetting = new RoutedUICommand("ConsoleSetting", "ConsoleSetting", typeof(LANVEMEXAppCommands));
        public static readonly RoutedUICommand Version = new RoutedUICommand("Version", "Version", typeof(LANVEMEXAppCommands));
        /// <summary>
        /// Its binding is added in code, so raising it before that binding exists finds no handler,
        /// and RoutedUICommand.Execute then does nothing.
        /// </summary>
        public static readonly RoutedUICommand FileOpenAtStartup = new RoutedUICommand("FileOpenAtStartup", "FileOpenAtStartup", typeof(LANVEMEXAppCommands));
    }
}
