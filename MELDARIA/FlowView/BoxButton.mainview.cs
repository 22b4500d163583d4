using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FlowView
{
    public partial class BoxButton
    {
        /// <summary>
        /// どのボックスでもないボタン(TargetBoxButtonManager が実際のボックスを記録するまでの初期値)
        /// </summary>
        public BoxButton()
            : this(UnitIDType.NONE, BOXTYPE.NONE, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0), 0)
        {
        }
    }
}
