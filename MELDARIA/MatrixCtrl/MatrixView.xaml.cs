/*
 * Builds the row and column headers of a matrix view for one channel area and bus area. The
 * constructor filters the supplied matrix objects to those two areas and adds one row to the
 * row-name grid for each object with a non-positive offset, and one column to the column-name grid
 * for each object with channel 1 or lower.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;


namespace MELDARIA.MatrixCtrl
{
  /// <summary>
  /// Interaction logic for MatrixView.xaml
  /// </summary>
  public partial class MatrixView : UserControl
  {
    #region Constructors
    /// <summary>
    /// Contructor
    /// </summary>
    public MatrixView(
          UnitIDType nUnitID, MELDARIA.LANVEMEX.Data.CHAREA nChArea, MELDARIA.LANVEMEX.Data.CHAREA nBusArea, List<MatrixObj> lstMatrixObj)
    {
      try
      {
        InitializeComponent();
        this.ChArea = nChArea;
        this.BusArea = nBusArea;

        Dictionary<int, int> dicParamPos = new Dictionary<int, int>();

        // Row headers come from objects with Offset of zero or less, such as one per channel.
        Predicate<MatrixObj> FindRow = (obj) =>
                {
                  if (obj.ChArea != nChArea)
                    return false;

                  if (obj.BusArea != nBusArea)
                    return false;

                  if (obj.Offset > 0)
                    return false;

                  return true;
                };

        // Column headers come from objects with Channel of 1 or less, such as one per offset.
        Predicate<MatrixObj> FindColumn = (obj) =>
        {
          if (obj.ChArea != nChArea)
            return false;

          if (obj.BusArea != nBusArea)
            return false;

          if (obj.Channel > 1)
            return false;

          return true;
        };

        List<MatrixObj> lstRow = lstMatrixObj.FindAll(FindRow);
        List<MatrixObj> lstColumn = lstMatrixObj.FindAll(FindColumn);

        // The grid is only sized here; this loop adds no cell content.
        foreach (var Row in lstRow)
        {
          RowDefinition r = new RowDefinition();
          this.m_grRowName.RowDefinitions.Add(r);
        }

        foreach (var Column in lstColumn)
        {
          ColumnDefinition c = new ColumnDefinition();
          this.m_grColumnName.ColumnDefinitions.Add(c);
        }
      }
      catch (Exception exc)
      {
        // Any failure is logged and not rethrown, so the view may be left partly built.
        LoggingHelper.ErrorLog(exc);
      }
    }
    #endregion

    public MELDARIA.LANVEMEX.Data.CHAREA	ChArea { get; private set; }

    public MELDARIA.LANVEMEX.Data.CHAREA	BusArea { get; private set; }

  }
}
