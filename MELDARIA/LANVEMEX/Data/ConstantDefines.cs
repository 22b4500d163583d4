/*
 * Defines two things: event data reporting a console's connection state, and a fixed table of
 * channel attributes, each pairing a PhysicalNo with an offset inside it. Both set their values
 * only at construction, and their properties have private setters. ChannelAttribute instances come
 * only from its private constructor, called for the static table and the no-assign fallback.
 * Lookups scan that table in order and return the shared instances rather than new ones, so two
 * lookups of the same pair give the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンソールの接続ステータス更新通知
    /// </summary>
    public class NotifyConsoleConnectStatusEventArgs : EventArgs
    {
        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="nConsoleID"></param>
        /// <param name="nConnectState"></param>
        public NotifyConsoleConnectStatusEventArgs(ConsoleIDType nConsoleID, ConnectState nConnectState)
        {
            // Both values are stored once here; the private setters mean no code outside this
            // class can change them afterwards.
            ConsoleID = nConsoleID;
            ConnectState = nConnectState;
        }

        /// <summary>
        /// コンソールID
        /// </summary>
        public ConsoleIDType ConsoleID { get; private set; }

        /// <summary>
        /// 接続ステータス
        /// </summary>
        public ConnectState ConnectState { get; private set; }
    }

    /// <summary>
    /// チャンネルの属性取得クラス
    /// </summary>
    public class ChannelAttribute
    {
        /// <summary>インスタンス生成</summary>
        /// <param name="nPhysicalNo"></param>
        /// <param name="nOffsetNo"></param>
        private ChannelAttribute(PhysicalNo nPhysicalNo, int nOffsetNo)
        {
            // The constructor is private, so only this class's static fields create instances.
            // Every ChannelAttribute a caller gets is one of the table entries or caNoAssign.
            PhysicalNo = nPhysicalNo;
            OffsetNo = nOffsetNo;
        }

        #region プロパティ

        /// <summary>物理スロット番号</summary>
        public PhysicalNo PhysicalNo { get; private set; }

        /// <summary>スロット内チャンネル</summary>
        public int OffsetNo { get; private set; }

        /// <summary>スロット換算のオーディオ系</summary>
        public bool IsSlotAudio
        {
            get
            {
                // True only for Slot1 to Slot8; ConsoleIn, the Cobra values and NoAssign all give
                // false.
                switch (PhysicalNo)
                {
                    case PhysicalNo.Slot1:
                    case PhysicalNo.Slot2:
                    case PhysicalNo.Slot3:
                    case PhysicalNo.Slot4:
                    case PhysicalNo.Slot5:
                    case PhysicalNo.Slot6:
                    case PhysicalNo.Slot7:
                    case PhysicalNo.Slot8:
                        return true;
                }
                return false;
            }
        }

        /// <summary>Cobre換算のオーディオ系</summary>
        public bool IsCobreNetAudio
        {
            get
            {
                // True only for CobraRxA, CobraRxB, CobraTxA and CobraTxB. Together with
                // IsSlotAudio this covers every table entry except ConsoleIn, which is neither, as
                // is NoAssign.
                switch (PhysicalNo)
                {
                    case PhysicalNo.CobraRxA:
                    case PhysicalNo.CobraRxB:
                    case PhysicalNo.CobraTxA:
                    case PhysicalNo.CobraTxB:
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region テーブル初期値

        /// <summary>
        /// GetAttribute returns this fallback when no table entry matches, so a lookup never
        /// returns null. Its IsSlotAudio and IsCobreNetAudio are both false.
        /// </summary>
        private static readonly ChannelAttribute caNoAssign = new ChannelAttribute(PhysicalNo.NoAssign, 0);

        /// <summary>
        /// Holds 33 entries in table order: Slot1 to Slot8 with offsets 0 and 1 (16 entries),
        /// ConsoleIn with offset 0 (1 entry), then CobraRxA, CobraRxB, CobraTxA and CobraTxB with
        /// offsets 0 to 3 (16 entries). Each PhysicalNo and offset pair appears once.
        /// </summary>
        private static readonly ChannelAttribute[] tbChAtrb = new ChannelAttribute[]
        {
            new ChannelAttribute(PhysicalNo.Slot1   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot1   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot2   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot2   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot3   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot3   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot4   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot4   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot5   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot5   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot6   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot6   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot7   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot7   , 1)
           ,new ChannelAttribute(PhysicalNo.Slot8   , 0)
           ,new ChannelAttribute(PhysicalNo.Slot8   , 1)
           ,new ChannelAttribute(PhysicalNo.ConsoleIn , 0)
           ,new ChannelAttribute(PhysicalNo.CobraRxA, 0)
           ,new ChannelAttribute(PhysicalNo.CobraRxA, 1)
           ,new ChannelAttribute(PhysicalNo.CobraRxA, 2)
           ,new ChannelAttribute(PhysicalNo.CobraRxA, 3)
           ,new ChannelAttribute(PhysicalNo.CobraRxB, 0)
           ,new ChannelAttribute(PhysicalNo.CobraRxB, 1)
           ,new ChannelAttribute(PhysicalNo.CobraRxB, 2)
           ,new ChannelAttribute(PhysicalNo.CobraRxB, 3)
           ,new ChannelAttribute(PhysicalNo.CobraTxA, 0)
           ,new ChannelAttribute(PhysicalNo.CobraTxA, 1)
           ,new ChannelAttribute(PhysicalNo.CobraTxA, 2)
           ,new ChannelAttribute(PhysicalNo.CobraTxA, 3)
           ,new ChannelAttribute(PhysicalNo.CobraTxB, 0)
           ,new ChannelAttribute(PhysicalNo.CobraTxB, 1)
           ,new ChannelAttribute(PhysicalNo.CobraTxB, 2)
           ,new ChannelAttribute(PhysicalNo.CobraTxB, 3)
        };

        #endregion

        #region アイテムの取得

        /// <summary>
        /// 属性データを取得します
        /// </summary>
        /// <param name="nPhysicalNo"></param>
        /// <param name="nOffsetNo"></param>
        /// <returns></returns>
        public static ChannelAttribute GetAttribute(PhysicalNo nPhysicalNo, int nOffsetNo)
        {
            // Scans the table in order, and the first match is the only one because the pairs are
            // unique. For example, (CobraRxB, 2) returns the 24th entry. (Slot1, 2) matches
            // nothing, because slots only have offsets 0 and 1, so it returns caNoAssign.
            foreach (var ca in tbChAtrb)
            {
                if (ca.PhysicalNo == nPhysicalNo && ca.OffsetNo == nOffsetNo)
                    return ca;
            }
            return caNoAssign;
        }

        /// <summary>
        /// 配列を返すイテレータ
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ChannelAttribute> ChannelAttributeEnumeration()
        {
            // Yields the shared entries lazily in table order; caNoAssign is not included.
            foreach (var ca in tbChAtrb)
            {
                yield return ca;
            }
        }

        /// <summary>
        /// 配列を返すイテレータ
        /// </summary>
        /// <param name="nBegin">この値以上</param>
        /// <param name="nEnd">この値以下</param>
        /// <returns></returns>
        public static IEnumerable<ChannelAttribute> ChannelAttributeEnumeration(PhysicalNo nBegin, PhysicalNo nEnd)
        {
            foreach (var ca in tbChAtrb)
            {
                // The range is inclusive at both ends and compares the enum's underlying numbers,
                // not table positions, so which entries fall inside depends on the numeric order
                // of PhysicalNo. If nBegin is greater than nEnd, nothing is yielded. Matching
                // entries keep table order.
                if (ca.PhysicalNo < nBegin || ca.PhysicalNo > nEnd)
                    continue;
                yield return ca;
            }
        }

        #endregion
    }
}
