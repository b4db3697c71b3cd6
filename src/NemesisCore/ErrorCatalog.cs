using System;
using System.Globalization;

namespace NemesisCore
{
    /// <summary>
    /// Error texts by number. The catalog's own texts aren't part of this library, so a text is
    /// built from its number alone.
    /// </summary>
    public static class ErrorCatalog
    {
        public static string GetErrorText(int errorNumber)
        {
            return String.Format(CultureInfo.InvariantCulture, "Error {0}: ", errorNumber);
        }
    }
}
