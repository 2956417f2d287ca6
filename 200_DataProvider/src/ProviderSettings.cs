/*
 * Holds per-provider settings with plain getters and setters. It supplies defaults for unset
 * cultures and reads the RealDB flag from driver configuration on first use.
 */
using System;
using System.Globalization;
namespace DataProvider
{
    internal class ProviderSettings
    {
        private string name = null;
        private Type valueType;
        private Type targetType;
        private bool? realDb;
        private bool enabled;
        private CultureInfo culture;
        private CultureInfo formatCulture;
        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public Type GetValueType()
        {
            return valueType;
        }

        public Type GetTargetType()
        {
            return targetType;
        }

        public CultureInfo GetCulture()
        {
            CultureInfo result;
            // An unset culture falls back to CultureInfo.CurrentCulture, read at each call, so it
            // follows the calling thread's culture.
            if (culture == null)
            {
                result = CultureInfo.CurrentCulture;
            }
            else
            {
                result = culture;
            }

            return result;
        }

        public void SetCulture(CultureInfo value)
        {
            culture = value;
        }

        public CultureInfo GetFormatCulture()
        {
            CultureInfo result;
            // An unset format culture falls back to InvariantCulture, so formatting does not vary
            // by machine unless a culture is set.
            if (formatCulture == null)
            {
                result = CultureInfo.InvariantCulture;
            }
            else
            {
                result = formatCulture;
            }

            return result;
        }

        public void SetFormatCulture(CultureInfo value)
        {
            formatCulture = value;
        }

        public bool IsRealDb()
        {
            bool result;
            // The RealDB property is read only on the first call and the answer is cached in the
            // nullable field, so later configuration changes are not seen. The flag is true when
            // StringUtil.tA accepts the property value against TRUE.
            if (!realDb.HasValue)
            {
                realDb = new bool?(StringUtil.tA(DriverConfig.GetProperty("RealDB"), "TRUE"));
            }

            result = realDb.Value;
            return result;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }
    }
}
