/*
 * Keeps per-database settings: a name, a primary and a fallback culture, a boolean flag, and a
 * lazily read "RealDB" product setting. The culture getters substitute a default whenever nothing
 * has been set, so callers never receive null from them.
 */
namespace QueryEngine
{
    using System;
    using System.Globalization;

    internal class DatabaseSettings {
        // Fields
        private Type dataType;
        private Type valueType;
        private bool? usesRealDb;
        private bool flag;
        private CultureInfo culture;
        private CultureInfo fallbackCulture;
        private string name = null;

        // Methods
        public string GetName()
        {
            return this.name;
        }
        public void SetName(string name)
        {
            this.name = name;
        }
        public Type DataType()
        {
            return this.dataType;
        }
        public Type ValueType()
        {
            return this.valueType;
        }
        public CultureInfo GetCulture()
        {
            // Null means unset, so the thread's current culture at the time of the call is
            // returned, not a value captured earlier.
            if (this.culture == null)
            {
                return CultureInfo.CurrentCulture;
            }
            return this.culture;
        }
        public void SetCulture(CultureInfo culture)
        {
            this.culture = culture;
        }
        public CultureInfo GetFallbackCulture()
        {
            if (this.fallbackCulture == null)
            {
                return CultureInfo.InvariantCulture;
            }
            return this.fallbackCulture;
        }
        public void SetFallbackCulture(CultureInfo culture)
        {
            this.fallbackCulture = culture;
        }
        public bool UsesRealDb()
        {
            if (!this.usesRealDb.HasValue)
            {
                // The setting is read once and cached in the nullable field. It counts as true
                // only when it equals TRUE ignoring case, so True or true also pass and any other
                // text gives false.
                this.usesRealDb = new bool?(StringUtil.EqualsIgnoreCase(ProviderInfo.GetProductSetting("RealDB"), "TRUE"));
            }
            return this.usesRealDb.Value;
        }
        public void SetFlag(bool value)
        {
            this.flag = value;
        }
        public bool GetFlag()
        {
            return this.flag;
        }
    }
}
