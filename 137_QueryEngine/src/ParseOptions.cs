/*
 * Settings that TypeDetector's constructor copies: eight flags for the types that may be detected,
 * all on by default, plus strict-decimal, culture, percent, date-format and length options.
 * DisableTypesNamed and DisableAll clear only detection flags and leave the other settings alone.
 */
namespace QueryEngine {
	using QueryEngine;
	internal class ParseOptions {
		public bool DetectBoolean = true;
		public bool DetectCurrency = true;
		public bool DetectDate = true;
		public bool DetectDateTime = true;
		public bool DetectTime = true;
		public bool DetectDouble = true;
		public bool DetectInteger = true;
		public bool DetectLong = true;
		public bool StrictDecimal = false;
		public string Culture = "";
		public bool AllowPercent = false;
		public string[] DateFormats = new string[0];
		public bool LimitLength = false;
		public void DisableTypesNamed(string names) {
			bool flag;
			string[] parts;
			string part;
			flag = StringUtil.wF(names);
			if (!flag) {
				// Each comma-separated part is tested with StringUtil.Ay against the aliases in
				// turn, and the first match clears its flag. Several aliases lead to one flag, so
				// bigint and int64 turn off the same flag as long. A part that matches no alias
				// changes nothing.
				parts = StringUtil.wx(names,',');
				for (int index=0; index<parts.Length; index++) {
					part = parts[index];
					flag = StringUtil.Ay("bool",part);
					if (!flag) flag = StringUtil.Ay("boolean",part);
					if (flag) {
						DetectBoolean = false;
						continue;
					}
					flag = StringUtil.Ay("currency",part);
					if (flag) {
						DetectCurrency = false;
						continue;
					}
					flag = StringUtil.Ay("date",part);
					if (flag) {
						DetectDate = false;
						continue;
					}
					flag = StringUtil.Ay("datetime",part);
					if (!flag) flag = StringUtil.Ay("timestamp",part);
					if (flag) {
						DetectDateTime = false;
						continue;
					}
					flag = StringUtil.Ay("time",part);
					if (flag) {
						DetectTime = false;
						continue;
					}
					flag = StringUtil.Ay("double",part);
					if (flag) {
						this.DetectDouble = false;
						continue;
					}
					flag = StringUtil.Ay("int",part);
					if (!flag) flag = StringUtil.Ay("integer",part);
					if (!flag) flag = StringUtil.Ay("int32",part);
					if (flag) {
						DetectInteger = false;
						continue;
					}
					flag = StringUtil.Ay("long",part);
					if (!flag) flag = StringUtil.Ay("bigint",part);
					if (!flag) flag = StringUtil.Ay("int64",part);
					if (flag) {
						DetectLong = false;
						continue;
					}
				}
			}
		}
		/// <summary>
		/// Clears the eight detection flags, so a TypeDetector built from these options starts with
		/// none of those types as a candidate.
		/// </summary>
		public void DisableAll() {
			DetectBoolean = false;
			DetectCurrency = false;
			DetectDate = false;
			DetectDateTime = false;
			DetectTime = false;
			this.DetectDouble = false;
			DetectInteger = false;
			DetectLong = false;
		}
	}
}
