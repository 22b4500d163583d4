using System;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Holds edit mode notices back while a block rewrites the parameter tables
    /// (DataParam.BeginPendingEditMode), and raises one notice of the edit state when the block ends.
    /// </summary>
    public class ExitEditMode : IDisposable
    {
        public ExitEditMode()
        {
            DataParam.BeginPendingEditMode();
        }

        public void Dispose()
        {
            DataParam.EndPendingEditMode();
            DataParam.EditModeChange();
        }
    }
}
