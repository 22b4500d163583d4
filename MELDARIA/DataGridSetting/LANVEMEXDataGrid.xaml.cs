using System;
using System.Windows.Controls;

using MELDARIA.WPFHelper;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// Mic / Line, Fader, FaderLayer 등의 설정을 변경하기 위해 디자인된
    /// DataGrid Control 
    /// </summary>
    public partial class LANVEMEXDataGrid : UserControl
    {
        #region Constructor

        /// <summary>
        /// LANVEMEXDataGrid 생성자
        /// </summary>
        public LANVEMEXDataGrid()
        {
            // Construction errors are logged before being rethrown, because XAML load failures are
            // otherwise hard to trace back to this control.
            try
            {
                this.InitializeComponent();
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;

            }

        }

        #endregion Constructor
    }
}
