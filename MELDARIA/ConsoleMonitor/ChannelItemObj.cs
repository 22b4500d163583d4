using System.Windows.Controls;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// Plain data holder for one channel entry; the constructor only copies its arguments, so no
    /// value is checked and a null ToolTip is kept as given.
    /// </summary>
    public class ChannelItemObj
    {
        public ChannelItemObj(int nChannel, bool bEnable, ToolTip tt)
        {
            Channel = nChannel;
            IsEnabled = bEnable;
            // ToolTip is a WPF control, so one instance should belong to only one entry.
            ToolTip = tt;
        }

        #region -- Declaration&Variables --

        /// <summary>
        /// 채널 수
        /// </summary>
        public int Channel { get; set; }
        /// <summary>
        /// 슬롯 사용 유무
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// 채널 ToolTip
        /// </summary>
        public ToolTip ToolTip { get; set; }
        #endregion
    }
}
