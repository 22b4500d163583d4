/*
 * Accepts only text that parses to a number of seconds from 0 to 10, the same range the cross-fade
 * panel accepts, and returns a resource message otherwise.
 */
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.PresetHelper
{
    public class TimeValidationRule : ValidationRule
    {
        #region ValidationRule Members

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double dValue = 0;

            // A null or non-string value fails here, and parsing uses the current culture rather
            // than cultureInfo.
            if (double.TryParse(value as string, out dValue) == false)
            {
                return new ValidationResult(false, Resources.MES_INVALIDSTRING);
            }

            if (dValue < 0 ||
                dValue > 10)
            {
                return new ValidationResult(false, Resources.MES_INVALIDVALUE);
            }

            return ValidationResult.ValidResult;
        }

        #endregion
    }
}
