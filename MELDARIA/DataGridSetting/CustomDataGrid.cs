/*
 * Makes a DataGrid take over the Paste command so clipboard cells are written into the grid
 * starting at the current cell, and hides and disables the first Button found down the visual tree
 * once the grid has loaded. The class-level command binding sends Paste through static forwarders
 * to virtual instance methods, so a subclass can change either the can-execute rule or the copy
 * loop. Errors during pasting or button removal are logged, not thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MELDARIA.WPFHelper;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// CustomDataGrid Control 來 Override DataGrid
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
        #region Construction
        /// <summary>
        /// Registering at class level makes every CustomDataGrid instance answer
        /// ApplicationCommands.Paste through the two static forwarders below, without per-instance
        /// bindings.
        /// </summary>
        static CustomDataGrid()
        {
            CommandManager.RegisterClassCommandBinding(typeof(CustomDataGrid),
                            new CommandBinding
                                    (ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
        }

        public CustomDataGrid()
            : base()
        {
            // The button sits inside the control template, so it can only be reached once the
            // visual tree exists, which is why this runs on Loaded rather than in the constructor.
            Loaded += CustomDataGrid_Loaded;
        }

        #endregion
        
        #region Paste Action

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            (target as CustomDataGrid).OnCanExecutePaste(args); 
        }

        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            // Paste is offered only when a current cell exists. Marking the query handled stops it
            // from routing further, so this rule is the final answer.
            args.CanExecute = this.CurrentCell != null;
            args.Handled = true;
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            (target as CustomDataGrid).OnExecutedPaste(args);
        }

        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            try
            {
                var table = ClipboardHelper.ParseClipboardData();
                // Grid columns whose display index is below the frozen-column count never receive
                // pasted values.
                int startCol = (int)this.GetValue(CustomDataGrid.FrozenColumnCountProperty);

                // Rows start at the current item. Columns start at the current column's display
                // index, at 0 when whole rows are selected, and at -1 when there is no current
                // column. A start of -1 is always below startCol, so the first clipboard column is
                // dropped.
                int rowIndex = this.Items.IndexOf(this.CurrentItem),
                    rowMaxIndex = this.Items.Count,
                    colIndex = this.SelectionUnit != DataGridSelectionUnit.FullRow ? (this.CurrentColumn != null ? this.CurrentColumn.DisplayIndex : -1) : 0,
                    colMaxIndex = this.Columns.Count;

                // Both loops stop when either the grid or the clipboard runs out, and clipboard
                // rows may differ in length. Example: current cell at row 4, display column 1,
                // FrozenColumnCount 2, and a 2×3 clipboard. Grid rows 4 and 5 are written. Grid
                // column 1 is frozen, so each row's first clipboard value is skipped, and columns
                // 2 and 3 get the second and third values.
                for (int tableRow = 0, gridRow = rowIndex; gridRow < rowMaxIndex && tableRow < table.Count; gridRow++, tableRow++)
                {
                    for (int tableCol = 0, gridCol = colIndex; gridCol < colMaxIndex && tableCol < table[tableRow].Length; gridCol++, tableCol++)
                    {
                        if (gridCol >= startCol)
                        {
                            var currentColumn = this.ColumnFromDisplayIndex(gridCol);

                            // A null clipboard entry leaves its target cell unchanged. The
                            // column's OnPastingCellClipboardContent writes the value into the
                            // item.
                            if (currentColumn != null && this.Items[gridRow] != null && table[tableRow][tableCol] != null)
                            {
                                currentColumn.OnPastingCellClipboardContent(this.Items[gridRow], table[tableRow][tableCol]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        private void CustomDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remove Select ALl Button
                DependencyObject obj = sender as DependencyObject;
                // Only the first child at each level is followed. If a level has no children,
                // GetChild throws, and the catch below logs it and leaves the tree unchanged.
                while (!(obj is Button))
                {
                    obj = VisualTreeHelper.GetChild(obj, 0);
                }

                Button button = obj as Button;
                // Clearing the template removes the button's visuals, and disabling it keeps it
                // from reacting to input.
                button.Template = null;
                button.IsEnabled = false;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
