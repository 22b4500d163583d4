/*
 * Finds the generated row and cell containers of a DataGrid, retrying after a scroll when
 * virtualization has not created them. GetCell builds on GetRow. It then finds the row's cells
 * presenter by a depth-first search of the visual tree and takes the cell from that presenter's
 * generator.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// The row and cell containers of a DataGrid by index. A row or cell that is not generated
    /// (virtualized away) is scrolled into view first; null when there is none.
    /// </summary>
    public static class DataGridHelper
    {
        public static DataGridRow GetRow(DataGrid grid, int nRow)
        {
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(nRow) as DataGridRow;
            // The retry runs only for an index inside the items; otherwise the first lookup's
            // result is returned as is.
            if (row == null && nRow >= 0 && nRow < grid.Items.Count)
            {
                // UpdateLayout lets pending layout finish first; the scroll then makes the grid
                // generate the row so that the second lookup can find it.
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[nRow]);
                row = grid.ItemContainerGenerator.ContainerFromIndex(nRow) as DataGridRow;
            }
            return row;
        }

        public static DataGridCell GetCell(DataGrid grid, int nRow, int nColumn)
        {
            DataGridRow row = GetRow(grid, nRow);
            if (row == null)
            {
                return null;
            }
            DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
            // The presenter can be missing when the row's template is not applied yet; scrolling
            // to the cell applies it.
            if (presenter == null && nColumn >= 0 && nColumn < grid.Columns.Count)
            {
                grid.ScrollIntoView(row.Item, grid.Columns[nColumn]);
                presenter = GetVisualChild<DataGridCellsPresenter>(row);
            }
            if (presenter == null)
            {
                return null;
            }
            DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(nColumn) as DataGridCell;
            if (cell == null && nColumn >= 0 && nColumn < grid.Columns.Count)
            {
                grid.ScrollIntoView(row.Item, grid.Columns[nColumn]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(nColumn) as DataGridCell;
            }
            return cell;
        }

        /// <summary>
        /// Walks the children depth-first in order and returns the first element of type T, or null
        /// when the subtree has none.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            int nCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < nCount; i++)
            {
                Visual child = VisualTreeHelper.GetChild(parent, i) as Visual;
                T found = child as T;
                if (found == null && child != null)
                {
                    found = GetVisualChild<T>(child);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
