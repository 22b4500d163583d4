/*
 * Builds the shared one-value dialog in ValueDlgBase and leaves checking and storing the text to
 * its two abstract methods. Each text change, and the Loaded event, asks IsValidText to set OK; OK
 * asks it once more before AcceptText stores the value. IntValueDlg checks a range, SingleValueDlg
 * accepts any number, both in the current culture.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// The common frame of the one-value dialogs: a caption, one text box holding the value, OK
    /// and Cancel. OK is enabled only while IsValidText accepts the text; it closes the dialog
    /// with DialogResult true after AcceptText has taken the value.
    /// </summary>
    public abstract class ValueDlgBase : Window
    {
        private readonly TextBox m_tbValue = new TextBox();
        private readonly Button m_btnOK = new Button();

        protected ValueDlgBase(string sTitle, string sCaption, string sValue)
        {
            Title = sTitle;
            DialogParts.SetUp(this);

            Label lblCaption = new Label();
            lblCaption.Content = sCaption;
            // Set before the TextChanged handler is attached, so the constructor never calls
            // IsValidText.
            m_tbValue.Text = sValue;
            m_tbValue.MinWidth = 120;
            m_tbValue.Margin = new Thickness(4, 0, 0, 0);
            m_tbValue.TextChanged += (s, e) => m_btnOK.IsEnabled = IsValidText(m_tbValue.Text);

            StackPanel spValue = new StackPanel();
            spValue.Orientation = Orientation.Horizontal;
            spValue.Margin = new Thickness(16);
            spValue.Children.Add(lblCaption);
            spValue.Children.Add(m_tbValue);

            m_btnOK.Click += OnOKClick;
            StackPanel spButtons = DialogParts.CreateOKCancel(m_btnOK);
            spButtons.Margin = new Thickness(16, 0, 16, 16);

            StackPanel spMain = new StackPanel();
            spMain.Children.Add(spValue);
            spMain.Children.Add(spButtons);
            Content = spMain;

            Loaded += (s, e) =>
            {
                // The first check waits for Loaded because the base constructor runs before the
                // derived one sets fields such as m_nMin and m_nMax, which would still be zero
                // here.
                m_btnOK.IsEnabled = IsValidText(m_tbValue.Text);
                m_tbValue.Focus();
                // Selected, so typing replaces the initial value.
                m_tbValue.SelectAll();
            };
        }

        protected abstract bool IsValidText(string sText);

        protected abstract void AcceptText(string sText);

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // Checked again so AcceptText only gets text that its Parse accepts.
            if (IsValidText(m_tbValue.Text))
            {
                AcceptText(m_tbValue.Text);
                DialogResult = true;
            }
        }
    }

    /// <summary>Asks for a whole number from nMin to nMax; Value holds it after OK.</summary>
    public class IntValueDlg : ValueDlgBase
    {
        private readonly int m_nMin;
        private readonly int m_nMax;

        public IntValueDlg(string sTitle, string sCaption, int nValue, int nMin, int nMax)
            : base(sTitle, sCaption, nValue.ToString(CultureInfo.CurrentCulture))
        {
            m_nMin = nMin;
            m_nMax = nMax;
            // Value starts at the given number, so it still holds that number when the dialog is
            // cancelled.
            Value = nValue;
        }

        public int Value { get; private set; }

        protected override bool IsValidText(string sText)
        {
            int nValue;
            // With nMin 1 and nMax 10, "007" passes as 7 while "11" and "1.5" fail.
            // NumberStyles.Integer also rejects group separators, as in "1,000".
            return int.TryParse(sText, NumberStyles.Integer, CultureInfo.CurrentCulture, out nValue)
                && nValue >= m_nMin && nValue <= m_nMax;
        }

        protected override void AcceptText(string sText)
        {
            Value = int.Parse(sText, NumberStyles.Integer, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Asks for a number; Value holds it after OK.</summary>
    public class SingleValueDlg : ValueDlgBase
    {
        public SingleValueDlg(string sTitle, string sCaption, double dValue)
            : base(sTitle, sCaption, dValue.ToString(CultureInfo.CurrentCulture))
        {
            Value = dValue;
        }

        public double Value { get; private set; }

        protected override bool IsValidText(string sText)
        {
            double dValue;
            // NumberStyles.Float takes the culture's decimal separator and an exponent, so "1e3"
            // gives 1000, but it rejects group separators.
            return double.TryParse(sText, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue);
        }

        protected override void AcceptText(string sText)
        {
            Value = double.Parse(sText, NumberStyles.Float, CultureInfo.CurrentCulture);
        }
    }
}
