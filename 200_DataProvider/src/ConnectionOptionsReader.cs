/*
 * Reads connection options on first use and caches each result in a nullable field, or in a
 * null-checked field for the culture, so later calls skip the lookup. Values that fail to parse
 * with a DetailedException fall back to fixed defaults: 1 for verbosity and false for the boolean
 * flags.
 */
using System;
using System.Globalization;

namespace DataProvider {

	internal class ConnectionOptionsReader {
		private IDatabaseEx database;
		private int? verbosity;
		private bool? queryPassthrough;
		private bool? telemetryDisabled;
		private bool? realDatabase;
		private bool? upperCaseIdentifiers;
		private CultureInfo culture;

		public ConnectionOptionsReader(IDatabaseEx database) {
			this.database = database;
		}

		public int GetVerbosity() {
			if (!verbosity.HasValue) {
				string value = database.GetConnectionOption("Verbosity");
				try {
					verbosity = StringUtil.tk(value, 1);
				} catch (DetailedException) {
					verbosity = 1;
				}
			}
			return verbosity.Value;
		}

		public bool IsQueryPassthrough() {
			if (!queryPassthrough.HasValue) {
				// The option name read here is itself taken from the QueryPassthrough setting, and
				// defaults to "QueryPassthrough".
				string value = database.GetConnectionOption(database.GetStringSetting(ConnectionOption.QueryPassthrough, "QueryPassthrough"));
				try {
					queryPassthrough = StringUtil.tX(value, false);
				} catch (DetailedException) {
					queryPassthrough = false;
				}
			}
			return queryPassthrough.Value;
		}

		public bool IsTelemetryDisabled() {
			if (!telemetryDisabled.HasValue) {
				string value = database.GetConnectionOption("DisableTelemetry");
				// An empty connection option falls back to the environment variable of the same
				// name.
				if (StringUtil.vO(value)) {
					value = Environment.GetEnvironmentVariable("DisableTelemetry");
				}
				try {
					telemetryDisabled = StringUtil.tX(value, false);
				} catch (DetailedException) {
					telemetryDisabled = false;
				}
			}
			return telemetryDisabled.Value;
		}

		public bool IsRealDatabase() {
			if (!realDatabase.HasValue) {
				// Comes from the process-wide DriverConfig, not from this connection's options.
				realDatabase = StringUtil.tA(DriverConfig.GetProperty("RealDB"), "TRUE");
			}
			return realDatabase.Value;
		}

		public bool IsUpperCaseIdentifiers() {
			if (!upperCaseIdentifiers.HasValue) {
				upperCaseIdentifiers = database.GetBoolValue("UpperCaseIdentifiers", false);
			}
			return upperCaseIdentifiers.Value;
		}

		public CultureInfo GetCulture() {
			// The "culture" connection option takes precedence, and the Culture setting is used
			// only when that option is empty.
			if (culture == null) {
				string value = database.GetConnectionOption("culture");
				if (StringUtil.vO(value)) {
					value = database.GetStringSetting(ConnectionOption.Culture, null);
				}
				culture = ValueConverter3.GetCultureOrInvariant(value);
			}
			return culture;
		}
	}
}
