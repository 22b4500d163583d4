/*
 * Holds two small descriptor types for channels and cards. ChannelItemObj bundles a channel
 * number, an enabled flag and a tooltip for a selectable channel, and looks up its access key text
 * in a shared table. CardAttribute keeps a static table, filled once by its static constructor,
 * that maps each card enum value to a card type, display name and channel count. Lookups work
 * either by enum value or by display name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// チャンネル管理用クラス
    /// </summary>
    public class ChannelItemObj
    {
        public ChannelItemObj(int nChannel, bool bEnable, ToolTip tt)
        {
            this.Channel = nChannel;
            this.IsEnabled = bEnable;
            this.ToolTip = tt;
        }
        public int Channel { get; private set; }

        /// <summary>
        /// Indexes the text table by the channel number itself, so Channel must be a valid index
        /// into DataConst.tbNoAccessKeyText.
        /// </summary>
        public string ChannelAccessKey
        {
            get
            {
                return DataConst.tbNoAccessKeyText[this.Channel];
            }
        }
        /// <summary>
        /// チャンネル使用判別
        /// </summary>
        public bool IsEnabled { get; private set; }

        public ToolTip ToolTip { get; private set; }
    }

    /// <summary>
    /// カード属性クラス
    /// </summary>
    public class CardAttribute
    {
        /// <summary>
        /// Shared by every caller: GetAttribute and Query return these same instances, so setting
        /// Type, Name or ChannelNum on a result changes it for everyone.
        /// </summary>
        private static readonly Dictionary<LANVEMEXCard, CardAttribute> m_dicAttribute;

        static CardAttribute()
        {
            m_dicAttribute = new Dictionary<LANVEMEXCard, CardAttribute>();
            m_dicAttribute[LANVEMEXCard.Blank] = new CardAttribute(CardType.None, "Blank", 0);
            m_dicAttribute[LANVEMEXCard.D_2000_AD1] = new CardAttribute(CardType.AudioIn, "D-2000AD1", 4);
            m_dicAttribute[LANVEMEXCard.D_921] = new CardAttribute(CardType.AudioIn, "D-921", 2);
            m_dicAttribute[LANVEMEXCard.D_922] = new CardAttribute(CardType.AudioIn, "D-922", 2);
            m_dicAttribute[LANVEMEXCard.D_923AE] = new CardAttribute(CardType.AudioIn, "D-923AE", 2);
            m_dicAttribute[LANVEMEXCard.D_936R] = new CardAttribute(CardType.AudioIn, "D-936R", 2);
            m_dicAttribute[LANVEMEXCard.D_937SP] = new CardAttribute(CardType.AudioIn, "D-937SP", 2);
            m_dicAttribute[LANVEMEXCard.D_2000_DA1] = new CardAttribute(CardType.AudioOut, "D-2000DA1", 4);
            m_dicAttribute[LANVEMEXCard.D_971] = new CardAttribute(CardType.AudioOut, "D-971", 4);
            m_dicAttribute[LANVEMEXCard.D_972AE] = new CardAttribute(CardType.AudioOut, "D-972AE", 4);
            m_dicAttribute[LANVEMEXCard.D_961SP] = new CardAttribute(CardType.AudioOut, "D_961SP", 4);
            m_dicAttribute[LANVEMEXCard.D_981] = new CardAttribute(CardType.Control, "D-981", 8);
            m_dicAttribute[LANVEMEXCard.D_983] = new CardAttribute(CardType.Control, "D-983", 32);
            m_dicAttribute[LANVEMEXCard.D_984VC] = new CardAttribute(CardType.Volume, "D-984VC", 0);
            m_dicAttribute[LANVEMEXCard.D_2012C] = new CardAttribute(CardType.AudioIn, "D-2012C", 2);
            // The in and out entries share one display name, so a name lookup for that name
            // returns whichever of the two the dictionary enumerates first.
            m_dicAttribute[LANVEMEXCard.CobraNetIn] = new CardAttribute(CardType.CobraNetIn, "D-2000CB", 8);
            m_dicAttribute[LANVEMEXCard.CobraNetOut] = new CardAttribute(CardType.CobraNetOut, "D-2000CB", 8);
        }

        public CardAttribute(CardType type, string name, int nChannelNum)
        {
            this.Type = type;
            this.Name = name;
            this.ChannelNum = nChannelNum;
        }

        public CardType Type
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int ChannelNum
        {
            get;
            set;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a card value that has no entry in the table.
        /// </summary>
        public static CardAttribute GetAttribute(LANVEMEXCard cardInfo)
        {
            return m_dicAttribute[cardInfo];
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive name; returns null when no entry matches.
        /// </summary>
        public static CardAttribute Query(string sName)
        {
            foreach (var item in m_dicAttribute)
            {
                if (item.Value.Name == sName)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns Blank both for the Blank card's own name and for any unknown name, so the result
        /// alone cannot tell the two apart.
        /// </summary>
        public static LANVEMEXCard QueryKey(string sName)
        {
            foreach (var item in m_dicAttribute)
            {
                if (item.Value.Name == sName)
                {
                    return item.Key;
                }
            }
            return LANVEMEXCard.Blank;
        }
    }
}
