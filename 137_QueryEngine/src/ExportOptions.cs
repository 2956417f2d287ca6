/*
 * Holds export options as public mutable fields with no logic; most strings default to empty
 * rather than null, except name, which is null, and wildcard, which starts as "*".
 */
using System;

namespace QueryEngine {
	internal sealed class ExportOptions {

		public bool isRequired;

		public bool isHidden;

		public String name = null;

		public String description = "";

		public String schema = "";

		public String wildcard = "*";

		public String prefix = "";

		public bool isQuoted = false;

		public String alias = "";

		public String owner = "";

		public String separator = "";

		public String quote = "";

		public String escape = "";

		public String comment = "";

		public String terminator = "";

		public String trailer = "";

		public String template = "";

		public String locale = "";

		public String culture = "";

		/// <summary>
		/// Each new instance starts with its own empty array, as cache below does with its own
		/// object.
		/// </summary>
		public JsonArray ruleSet = new JsonArray();

		public bool isCaseSensitive = true;

		public bool isTrimmed = true;

		public bool isStrict = false;

		public bool isVerbose = false;

		public int maxLength = -1;

		public ConnectionContext3 cache = new ConnectionContext3();

		// Create new
		public ExportOptions() {
		}

	}

}
