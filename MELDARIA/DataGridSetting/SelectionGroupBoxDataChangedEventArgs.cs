using System;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// SelectionGroupBoxDataChanged Event에 설정하는 인자
    /// </summary>
    public class SelectionGroupBoxDataChangedEventArgs : RoutedEventArgs
    {
        #region Constructors

        /// <summary>
        /// DataChangedEventArgs 생성자
        /// </summary>
        /// <param name="removedData">
        /// 해제된 데이터
        /// </param>
        /// <param name="addedData">
        /// 새로 선택된 데이터
        /// </param>
        internal SelectionGroupBoxDataChangedEventArgs(Nullable<int> removedData, Nullable<int> addedData)
        {
            // Either value may be null, meaning nothing was selected before or nothing is selected
            // now.
            this.RemovedData = removedData;
            this.AddedData = addedData;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// 새로 선택된 데이터
        /// </summary>
        public Nullable<int> AddedData { get; private set; }

        /// <summary>
        /// 해제된 데이터
        /// </summary>
        public Nullable<int> RemovedData { get; private set; }

        #endregion Properties
    }
}
