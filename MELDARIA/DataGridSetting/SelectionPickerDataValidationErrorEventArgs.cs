/*
 * Event arguments for a picker data-validation error: the exception, the text involved, and a
 * ThrowException flag that a handler can set.
 */
using System;

namespace MELDARIA.DataGridSetting
{
    public class SelectionPickerDataValidationErrorEventArgs : EventArgs
    {
        private bool _throwException;

        public SelectionPickerDataValidationErrorEventArgs(Exception exception, string text)
        {
            this.Text = text;
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
        public string Text { get; private set; }

        public bool ThrowException
        {
            get { return this._throwException; }
            set { this._throwException = value; }
        }
    }
}
