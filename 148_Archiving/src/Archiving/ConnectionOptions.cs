/*
 * Reads connection options lazily, caching each in a field that is filled on the first call and
 * reused afterwards. Parse failures reported as LogException fall back to fixed defaults:
 * verbosity 1, passthrough false and telemetry-disabled false.
 */
using System;
using System.Globalization;

namespace Archiving
{
    internal class ConnectionOptions
    {
        private ConnectionBase2 connection;

        private int? verbosity;

        private bool? queryPassthrough;

        private bool? telemetryDisabled;

        private bool? realDb;

        private bool? upperCaseIdentifiers;

        private CultureInfo culture;

        public ConnectionOptions(ConnectionBase2 connection)
        {
            this.connection = connection;
        }

        public int GetVerbosity()
        {
            if (!this.verbosity.HasValue)
            {
                string value = this.connection.GetStringSetting("Verbosity");
                try
                {
                    this.verbosity = new int?(StringUtil.ParseInt(value, 1));
                }
                catch (LogException)
                {
                    this.verbosity = new int?(1);
                }
            }
            return this.verbosity.Value;
        }

        public bool IsPassthrough()
        {
            if (!this.queryPassthrough.HasValue)
            {
                // The setting name itself is configurable: the value under
                // ContextKey.PassthroughPropertyName names the setting to read, and
                // "QueryPassthrough" is used when that is not set.
                string value = this.connection.GetStringSetting(this.connection.GetStringSettingOr(ContextKey.PassthroughPropertyName, "QueryPassthrough"));
                try
                {
                    this.queryPassthrough = new bool?(StringUtil.ParseBool(value, false));
                }
                catch (LogException)
                {
                    this.queryPassthrough = new bool?(false);
                }
            }
            return this.queryPassthrough.Value;
        }

        public bool IsTelemetryDisabled()
        {
            if (!this.telemetryDisabled.HasValue)
            {
                string value = this.connection.GetStringSetting("DisableTelemetry");
                // A blank connection setting falls back to the DisableTelemetry environment
                // variable, so the process environment can turn telemetry off without
                // per-connection configuration.
                if (StringUtil.IsBlank(value))
                {
                    value = System.Environment.GetEnvironmentVariable("DisableTelemetry");
                }
                try
                {
                    this.telemetryDisabled = new bool?(StringUtil.ParseBool(value, false));
                }
                catch (LogException)
                {
                    this.telemetryDisabled = new bool?(false);
                }
            }
            return this.telemetryDisabled.Value;
        }

        public bool IsRealDb()
        {
            if (!this.realDb.HasValue)
            {
                // Comes from a driver-wide property rather than the connection; only a
                // case-insensitive match of "TRUE" counts, so values like "1" or "yes" give false.
                this.realDb = new bool?(StringUtil.EqualsIgnoreCase(DriverSettings.GetDriverProperty("RealDB"), "TRUE"));
            }
            return this.realDb.Value;
        }

        public bool UsesUpperCaseIdentifiers()
        {
            if (!this.upperCaseIdentifiers.HasValue)
            {
                this.upperCaseIdentifiers = new bool?(this.connection.GetBoolSetting("UpperCaseIdentifiers", false));
            }
            return this.upperCaseIdentifiers.Value;
        }

        public CultureInfo GetCulture()
        {
            // If ToCulture returns null the value is not cached and the lookup repeats on the next
            // call.
            if (this.culture == null)
            {
                string value = this.connection.GetStringSetting("culture");
                if (StringUtil.IsBlank(value))
                {
                    // ContextKey.Culture is only consulted when the "culture" setting is blank.
                    value = this.connection.GetStringSettingOr(ContextKey.Culture, null);
                }
                this.culture = DataValue.ToCulture(value);
            }
            return this.culture;
        }
    }
}
