/*
 * Holds one row of the matrix grid as 44 cell objects, one property per column, so a WPF binding
 * path such as ItemCol_5.Gain reaches a cell by name. SetColumnItem stores a cell in the property
 * chosen by the cell's own Col value, and GetMatrixProperty reads it back by MatrixColumn. The
 * property names must stay equal to the names the column template builds, ItemCol_ followed by the
 * column number. A property stays null until a cell for its column is stored.
 */
using MELDARIA.MatrixCtrl.Logic;
namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// Implements no change notification, so a cell stored after a binding has already read the row
    /// is not shown by that binding.
    /// </summary>
    public class MatrixRowItems
    {

        /// <summary>
        /// Leaves every column null; cells are added one at a time through SetColumnItem.
        /// </summary>
        public MatrixRowItems()
        {
        }
        /// <summary>
        /// 第一欄
        /// </summary>
        public MatrixSubObj ItemCol_0 { get; private set; }
        /// <summary>
        /// 第二欄
        /// </summary>
        public MatrixSubObj ItemCol_1 { get; private set; }
        /// <summary>
        /// The remaining properties follow the same pattern up to ItemCol_43. Each can be read
        /// publicly for binding but is set only through SetColumnItem.
        /// </summary>
        public MatrixSubObj ItemCol_2 { get; private set; }
        public MatrixSubObj ItemCol_3 { get; private set; }
        public MatrixSubObj ItemCol_4 { get; private set; }
        public MatrixSubObj ItemCol_5 { get; private set; }
        public MatrixSubObj ItemCol_6 { get; private set; }
        public MatrixSubObj ItemCol_7 { get; private set; }
        public MatrixSubObj ItemCol_8 { get; private set; }
        public MatrixSubObj ItemCol_9 { get; private set; }
        public MatrixSubObj ItemCol_10 { get; private set; }
        public MatrixSubObj ItemCol_11 { get; private set; }
        public MatrixSubObj ItemCol_12 { get; private set; }
        public MatrixSubObj ItemCol_13 { get; private set; }
        public MatrixSubObj ItemCol_14 { get; private set; }
        public MatrixSubObj ItemCol_15 { get; private set; }
        public MatrixSubObj ItemCol_16 { get; private set; }
        public MatrixSubObj ItemCol_17 { get; private set; }
        public MatrixSubObj ItemCol_18 { get; private set; }
        public MatrixSubObj ItemCol_19 { get; private set; }
        public MatrixSubObj ItemCol_20 { get; private set; }
        public MatrixSubObj ItemCol_21 { get; private set; }
        public MatrixSubObj ItemCol_22 { get; private set; }
        public MatrixSubObj ItemCol_23 { get; private set; }
        public MatrixSubObj ItemCol_24 { get; private set; }
        public MatrixSubObj ItemCol_25 { get; private set; }
        public MatrixSubObj ItemCol_26 { get; private set; }
        public MatrixSubObj ItemCol_27 { get; private set; }
        public MatrixSubObj ItemCol_28 { get; private set; }
        public MatrixSubObj ItemCol_29 { get; private set; }
        public MatrixSubObj ItemCol_30 { get; private set; }
        public MatrixSubObj ItemCol_31 { get; private set; }
        public MatrixSubObj ItemCol_32 { get; private set; }
        public MatrixSubObj ItemCol_33 { get; private set; }
        public MatrixSubObj ItemCol_34 { get; private set; }
        public MatrixSubObj ItemCol_35 { get; private set; }
        public MatrixSubObj ItemCol_36 { get; private set; }
        public MatrixSubObj ItemCol_37 { get; private set; }
        public MatrixSubObj ItemCol_38 { get; private set; }
        public MatrixSubObj ItemCol_39 { get; private set; }
        public MatrixSubObj ItemCol_40 { get; private set; }
        public MatrixSubObj ItemCol_41 { get; private set; }
        public MatrixSubObj ItemCol_42 { get; private set; }
        /// <summary>
        /// This is the last column. A new column needs a property here, a case in both switches and
        /// a matching MatrixColumn value, or its template bindings find nothing.
        /// </summary>
        public MatrixSubObj ItemCol_43 { get; private set; }

        /// <summary>
        /// obj must not be null, since its Col is read first. A cell whose Col converts to
        /// MatrixColumn.Col_12 goes to ItemCol_12. A second cell for the same column replaces the
        /// first, and a value with no matching case stores nothing.
        /// </summary>
        public void SetColumnItem(MatrixSubObj obj)
        {
            // A cast to an enum type does not check the value, so an out-of-range number passes
            // the cast and then matches no case.
            MatrixColumn nMatrixCol = (MatrixColumn) obj.Col;
            switch (nMatrixCol){
                case MatrixColumn.Col_0: ItemCol_0 = obj; break;
                case MatrixColumn.Col_1: ItemCol_1 = obj; break;
                case MatrixColumn.Col_2: ItemCol_2 = obj; break;
                case MatrixColumn.Col_3: ItemCol_3 = obj; break;
                case MatrixColumn.Col_4: ItemCol_4 = obj; break;
                case MatrixColumn.Col_5: ItemCol_5 = obj; break;
                case MatrixColumn.Col_6: ItemCol_6 = obj; break;
                case MatrixColumn.Col_7: ItemCol_7 = obj; break;
                case MatrixColumn.Col_8: ItemCol_8 = obj; break;
                case MatrixColumn.Col_9: ItemCol_9 = obj; break;
                case MatrixColumn.Col_10: ItemCol_10 = obj; break;
                case MatrixColumn.Col_11: ItemCol_11 = obj; break;
                case MatrixColumn.Col_12: ItemCol_12 = obj; break;
                case MatrixColumn.Col_13: ItemCol_13 = obj; break;
                case MatrixColumn.Col_14: ItemCol_14 = obj; break;
                case MatrixColumn.Col_15: ItemCol_15 = obj; break;
                case MatrixColumn.Col_16: ItemCol_16 = obj; break;
                case MatrixColumn.Col_17: ItemCol_17 = obj; break;
                case MatrixColumn.Col_18: ItemCol_18 = obj; break;
                case MatrixColumn.Col_19: ItemCol_19 = obj; break;
                case MatrixColumn.Col_20: ItemCol_20 = obj; break;
                case MatrixColumn.Col_21: ItemCol_21 = obj; break;
                case MatrixColumn.Col_22: ItemCol_22 = obj; break;
                case MatrixColumn.Col_23: ItemCol_23 = obj; break;
                case MatrixColumn.Col_24: ItemCol_24 = obj; break;
                case MatrixColumn.Col_25: ItemCol_25 = obj; break;
                case MatrixColumn.Col_26: ItemCol_26 = obj; break;
                case MatrixColumn.Col_27: ItemCol_27 = obj; break;
                case MatrixColumn.Col_28: ItemCol_28 = obj; break;
                case MatrixColumn.Col_29: ItemCol_29 = obj; break;
                case MatrixColumn.Col_30: ItemCol_30 = obj; break;
                case MatrixColumn.Col_31: ItemCol_31 = obj; break;
                case MatrixColumn.Col_32: ItemCol_32 = obj; break;
                case MatrixColumn.Col_33: ItemCol_33 = obj; break;
                case MatrixColumn.Col_34: ItemCol_34 = obj; break;
                case MatrixColumn.Col_35: ItemCol_35 = obj; break;
                case MatrixColumn.Col_36: ItemCol_36 = obj; break;
                case MatrixColumn.Col_37: ItemCol_37 = obj; break;
                case MatrixColumn.Col_38: ItemCol_38 = obj; break;
                case MatrixColumn.Col_39: ItemCol_39 = obj; break;
                case MatrixColumn.Col_40: ItemCol_40 = obj; break;
                case MatrixColumn.Col_41: ItemCol_41 = obj; break;
                case MatrixColumn.Col_42: ItemCol_42 = obj; break;
                case MatrixColumn.Col_43: ItemCol_43 = obj; break;
            }

        }

        /// <summary>
        /// Returns the cell stored for nCol, or null when none has been stored for that column.
        /// </summary>
        public MatrixSubObj GetMatrixProperty(MatrixColumn nCol)
        {
            switch (nCol)
            {
                case MatrixColumn.Col_0: return ItemCol_0;
                case MatrixColumn.Col_1: return ItemCol_1;
                case MatrixColumn.Col_2: return ItemCol_2;
                case MatrixColumn.Col_3: return ItemCol_3;
                case MatrixColumn.Col_4: return ItemCol_4;
                case MatrixColumn.Col_5: return ItemCol_5;
                case MatrixColumn.Col_6: return ItemCol_6;
                case MatrixColumn.Col_7: return ItemCol_7;
                case MatrixColumn.Col_8: return ItemCol_8;
                case MatrixColumn.Col_9: return ItemCol_9;
                case MatrixColumn.Col_10: return ItemCol_10;
                case MatrixColumn.Col_11: return ItemCol_11;
                case MatrixColumn.Col_12: return ItemCol_12;
                case MatrixColumn.Col_13: return ItemCol_13;
                case MatrixColumn.Col_14: return ItemCol_14;
                case MatrixColumn.Col_15: return ItemCol_15;
                case MatrixColumn.Col_16: return ItemCol_16;
                case MatrixColumn.Col_17: return ItemCol_17;
                case MatrixColumn.Col_18: return ItemCol_18;
                case MatrixColumn.Col_19: return ItemCol_19;
                case MatrixColumn.Col_20: return ItemCol_20;
                case MatrixColumn.Col_21: return ItemCol_21;
                case MatrixColumn.Col_22: return ItemCol_22;
                case MatrixColumn.Col_23: return ItemCol_23;
                case MatrixColumn.Col_24: return ItemCol_24;
                case MatrixColumn.Col_25: return ItemCol_25;
                case MatrixColumn.Col_26: return ItemCol_26;
                case MatrixColumn.Col_27: return ItemCol_27;
                case MatrixColumn.Col_28: return ItemCol_28;
                case MatrixColumn.Col_29: return ItemCol_29;
                case MatrixColumn.Col_30: return ItemCol_30;
                case MatrixColumn.Col_31: return ItemCol_31;
                case MatrixColumn.Col_32: return ItemCol_32;
                case MatrixColumn.Col_33: return ItemCol_33;
                case MatrixColumn.Col_34: return ItemCol_34;
                case MatrixColumn.Col_35: return ItemCol_35;
                case MatrixColumn.Col_36: return ItemCol_36;
                case MatrixColumn.Col_37: return ItemCol_37;
                case MatrixColumn.Col_38: return ItemCol_38;
                case MatrixColumn.Col_39: return ItemCol_39;
                case MatrixColumn.Col_40: return ItemCol_40;
                case MatrixColumn.Col_41: return ItemCol_41;
                case MatrixColumn.Col_42: return ItemCol_42;
                case MatrixColumn.Col_43: return ItemCol_43;
                // Values outside Col_0 to Col_43 return null, the same as an empty column, so the
                // result alone does not tell the two cases apart.
                default: return null;
            }
        }    
    }
}
