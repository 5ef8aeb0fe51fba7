using System;
using System.Globalization;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Number helpers.
    /// </summary>
    public static class CMathHelper
    {
        /// <summary>
        /// Parses a shown number, in the invariant form first and then in the user's culture.
        /// </summary>
        public static bool tryParseDouble(string a_strValue, out double a_fValue)
        {
            return double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out a_fValue)
                || double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.CurrentCulture, out a_fValue);
        }
    }
}
