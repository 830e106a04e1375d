using System;

namespace PortfolioUtils.Common.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The value with at most four decimal places and no trailing zeros, in the current culture.
        /// </summary>
        public static string trimDecPlaces(double value)
        {
            return value.ToString("0.####");
        }
    }
}
