/*
 * Builds the item lists for a matrix's headers: numbered labels, name labels carrying tool tips
 * from a caller's delegate, and one stereo-state object per channel of a channel area. Channel
 * counts and stereo use come from the unit's configuration. Each list is an ObservableCollection
 * returned as IList. The private constructor leaves only the static methods usable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using System.Windows;
namespace MELDARIA.MatrixCtrl
{
    public class MatrixListItemFactory
    {
        /// <summary>
        /// Size in device-independent units of each numbered label and height of each name label;
        /// it equals the 25 used for cell size in the column template.
        /// </summary>
        public const int ITEM_SIZE = 25;
        private MatrixListItemFactory() { }
        /// <summary>
        /// Labels are numbered from 1, so num 3 gives labels "1", "2" and "3"; num 0 or less gives
        /// an empty list.
        /// </summary>
        public static IList<Label> SetUpNoItemList(int num)
        {
            IList<Label> items = new ObservableCollection<Label>();
            for (int i = 0; i < num; i++)
            {
                Label label = new Label();
                label.Foreground = Brushes.White;
                label.Width = ITEM_SIZE;
                label.Height = ITEM_SIZE;
                label.HorizontalContentAlignment = HorizontalAlignment.Center;
                label.VerticalContentAlignment = VerticalAlignment.Center;
                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.VerticalAlignment = VerticalAlignment.Center;
                label.Content = (i + 1).ToString();
                items.Add(label);
            }
            return items;
        }
        /// <summary>
        /// Content is not set here, only the tool tip. The delegate is called once per label with
        /// the area and a 1-based channel number, so num 2 calls it with 1 and then 2.
        /// </summary>
        public static IList<Label> SetUpNameItemList(int num, CHAREA nChArea, Func<CHAREA, int, ToolTip> dlgChannelLabelToolTip)
        {
            IList<Label> items = new ObservableCollection<Label>();
            for (int i = 0; i < num; i++)
            {
                Label label = new Label();
                label.Foreground = Brushes.White;
                label.FontSize = 10;
                label.Width = 100;
                label.Height = ITEM_SIZE;
                label.HorizontalContentAlignment = HorizontalAlignment.Left;
                label.VerticalContentAlignment = VerticalAlignment.Center;
                label.HorizontalAlignment = HorizontalAlignment.Left;
                label.VerticalAlignment = VerticalAlignment.Center;
                label.ToolTip = dlgChannelLabelToolTip(nChArea, i + 1);
                // Keeps the tool tip showing when the label is disabled.
                ToolTipService.SetShowOnDisabled(label, true);
                items.Add(label);
            }
            return items;
        }


        
        /// <summary>
        /// Creates one object per channel that the configuration reports for the area, with channel
        /// ids starting at 1. A count of zero gives an empty list.
        /// </summary>
        public static IList<MatrixStereoObj> SetUpIsStereoItemList(UnitIDType nUnitID, CHAREA nChArea)
        {
            int nChCnt = DataConfig.GetDB(nUnitID).GetChannelNum(nChArea);
            IList<MatrixStereoObj> items = new ObservableCollection<MatrixStereoObj>();

            for (int i = 0; i < nChCnt; i++)
            {
                int nChId = i + 1;
                bool isVisible = true;
                // Objects for these three areas are created but marked not visible.
                if (nChArea == CHAREA.OUTMIX ||
                    nChArea == CHAREA.AES_18_19 ||
                    nChArea == CHAREA.AES_20_21)
                {
                    isVisible = false;
                }
                bool isStereo = false;
                if (DataConfig.GetDB(nUnitID).IsUsingStereo(nChArea, nChId))
                {
                    isStereo = true;
                }
                bool iSLastIndex = false;
                // Even channel ids get the flag, so ids 1 to 4 give false, true, false, true.
                if (nChId % 2 == 0)
                {
                    iSLastIndex = true;
                }
                MatrixStereoObj obj = new MatrixStereoObj(nChId, isVisible, isStereo, iSLastIndex);
                items.Add(obj);
            }
            return items;
        }
    }
}
