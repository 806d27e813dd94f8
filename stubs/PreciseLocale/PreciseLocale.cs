// Stand-in for the PreciseLocale plugin (global PreciseLocale), not rebuilt: the currency code of the
// machine's region, or "USD" when the machine has no region (invariant culture) or no code for it.
using System;
using System.Globalization;

public static class PreciseLocale
{
    public static string GetCurrencyCode()
    {
        try
        {
            RegionInfo region = RegionInfo.CurrentRegion;
            string code = region.ISOCurrencySymbol;
            return region.Name == "IV" || string.IsNullOrEmpty(code) ? "USD" : code;
        }
        catch (ArgumentException)
        {
            return "USD";
        }
    }
}
