using System;

namespace BusinessLogicLayer
{
    public class Converter
    {
        // The format the date edits show.
        public string GetDateFormat(string kind)
        {
            return "dd-MM-yyyy";
        }

        // The amount with two decimals and its sign.
        public string getFormattedvalueWithCheckingDecimalPlaceOriginalSign(decimal value)
        {
            return value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
