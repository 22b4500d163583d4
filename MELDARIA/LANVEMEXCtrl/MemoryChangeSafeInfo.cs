/*
 * Holds the four change-safe flags of one numbered memory and keeps them in step with a dictionary
 * keyed by ChangeSafeGroup. Safe_a maps to セーフI, Safe_b to セーフII, Safe_c to 録音 and Safe_d to
 * ベーシック. Each setter updates its field, writes the same value into the dictionary and raises
 * PropertyChanged. This lets bound check boxes and the dictionary's owner share one state. The
 * dictionary is kept by reference, so the caller's instance receives these writes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// ChangeSafe情報クラス
    /// </summary>
    public class MemoryChangeSafeInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// SafeAメンバ変数
        /// </summary>
        private bool m_bSafe_a;
        /// <summary>
        /// SafeBメンバ変数
        /// </summary>
        private bool m_bSafe_b;
        /// <summary>
        /// SafeCメンバ変数
        /// </summary>
        private bool m_bSafe_c;
        /// <summary>
        /// SafeDメンバ変数
        /// </summary>
        private bool m_bSafe_d;

        /// <summary>
        /// Safe情報
        /// </summary>
        /// <param name="nNo">メモリ番号</param>
        /// <param name="dicChangeSafe">ChangeSafeディクショナリ</param>
        public MemoryChangeSafeInfo(int nNo, Dictionary<ChangeSafeGroup, bool> dicChangeSafe)
        {
            No = nNo;
            // The dictionary must be stored before the Safe_x setters below run, because each
            // setter writes back into it; a null dictionary fails at the first ContainsKey.
            ChangeSafe = dicChangeSafe;
            // Only groups present in the dictionary are copied in, and a missing group leaves its
            // flag false without adding a key. For example, a dictionary holding only セーフI=true
            // sets Safe_a true, writes true back to that same key and leaves the other three flags
            // false.
            if (dicChangeSafe.ContainsKey(ChangeSafeGroup.セーフI))
            {
                Safe_a = dicChangeSafe[ChangeSafeGroup.セーフI];
            }
            if (dicChangeSafe.ContainsKey(ChangeSafeGroup.セーフII))
            {
                Safe_b = dicChangeSafe[ChangeSafeGroup.セーフII];
            }
            if (dicChangeSafe.ContainsKey(ChangeSafeGroup.録音))
            {
                Safe_c = dicChangeSafe[ChangeSafeGroup.録音];
            }
            if (dicChangeSafe.ContainsKey(ChangeSafeGroup.ベーシック))
            {
                Safe_d = dicChangeSafe[ChangeSafeGroup.ベーシック];
            }
        }

        /// <summary>
        /// メモリ番号
        /// </summary>
        public int No
        {
            get;
            private set;
        }

        /// <summary>
        /// 変更禁止情報ディクショナリ
        /// </summary>
        public Dictionary<ChangeSafeGroup, bool> ChangeSafe
        {
            // Writes through Safe_x land in this dictionary, but direct edits to the dictionary do
            // not update the Safe_x fields or raise any notification.
            get;
            private set;
        }

        /// <summary>
        /// 変更禁止状態Aを取得・設定する
        /// </summary>
        public bool Safe_a
        {
            get { return m_bSafe_a; }
            set
            {
                m_bSafe_a = value;
                // Indexer assignment adds the key when it is absent, so setting a flag for a group
                // the constructor did not find creates that entry.
                ChangeSafe[ChangeSafeGroup.セーフI] = value;
                // The notification fires on every assignment, even when the value is unchanged.
                NotifyPropertyChange("Safe_a");
            }
        }
        /// <summary>
        /// 変更禁止状態Bを取得・設定する
        /// </summary>
        public bool Safe_b
        {
            get { return m_bSafe_b; }
            set
            {
                m_bSafe_b = value;
                ChangeSafe[ChangeSafeGroup.セーフII] = value;
                NotifyPropertyChange("Safe_b");
            }
        }
        /// <summary>
        /// 変更禁止状態Cを取得・設定する
        /// </summary>
        public bool Safe_c
        {
            get { return m_bSafe_c; }
            set
            {
                m_bSafe_c = value;
                ChangeSafe[ChangeSafeGroup.録音] = value;
                NotifyPropertyChange("Safe_c");
            }
        }
        /// <summary>
        /// 変更禁止状態Dを取得・設定する
        /// </summary>
        public bool Safe_d
        {
            get { return m_bSafe_d; }
            set
            {
                m_bSafe_d = value;
                ChangeSafe[ChangeSafeGroup.ベーシック] = value;
                NotifyPropertyChange("Safe_d");
            }
        }

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        /// <param name="name">プロパティ名称</param>
        private void NotifyPropertyChange(string name)
        {
            // With no subscribers the new value is still stored; only the notification is skipped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
