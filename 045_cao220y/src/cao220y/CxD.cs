/*
 * Converts between integer type codes, Edm type names and lower-case type words. S turns an Edm
 * name into a code, mostly by suffix match, so a namespace-prefixed name still maps. T turns a
 * code back into an Edm name and W into a plain word. o chains Dms.o into T, and D picks the wider
 * numeric Edm name of two.
 */
namespace cao220y {
	using System;
	using System.Windows.Forms;

	internal class CxD {
		public static string o(string typeName) {
			string ret = T(Dms.o(typeName));
			return ret;
		}

		/// <summary>
		/// Codes 5 and 6 both give Edm.DateTime, so S followed by T turns Edm.Date into
		/// Edm.DateTime; any unlisted code gives Edm.String.
		/// </summary>
		public static string T(int type) {
			string ret = "Edm.String";
			if (type == 8) {
				ret = "Edm.Double";
			} else if (type == 7) {
				ret = "Edm.Decimal";
			} else if (type == 3) {
				ret = "Edm.Boolean";
			} else if (type == 17) {
				ret = "Edm.Time";
			} else if (type == 5 || type == 6) {
				ret = "Edm.DateTime";
			} else if (type == 11) {
				ret = "Edm.Int32";
			} else if (type == 12) {
				ret = "Edm.Int64";
			} else if (type == 1) {
				ret = "Edm.Binary";
			}

			if (type == 9) {
				ret = "Edm.Guid";
			}

			return ret;
		}

		/// <summary>
		/// Unlike T, keeps codes 5 and 6 apart and handles 9 inside the same chain; any unlisted
		/// code gives string.
		/// </summary>
		public static string W(int type) {
			string ret = "string";
			if (type == 8) {
				ret = "double";
			} else if (type == 7) {
				ret = "decimal";
			} else if (type == 3) {
				ret = "boolean";
			} else if (type == 17) {
				ret = "time";
			} else if (type == 5) {
				ret = "date";
			} else if (type == 6) {
				ret = "datetime";
			} else if (type == 11) {
				ret = "integer";
			} else if (type == 12) {
				ret = "long";
			} else if (type == 1) {
				ret = "binary";
			} else if (type == 9) {
				ret = "uuid";
			}

			return ret;
		}

		/// <summary>
		/// Passes useGuid as false, so Edm.Guid becomes 16, which T then maps to Edm.String.
		/// </summary>
		public static int B(string typeName) {
			int ret = S(typeName, false);
			return ret;
		}

		public static int S(string typeName, bool useGuid) {
			int ret;
			if (typeName.EndsWith("Edm.Boolean")) {
				ret = 3;
			} else if (typeName.EndsWith("Edm.Date")) {
				ret = 5;
			} else if (typeName.EndsWith("Edm.DateTime") || typeName.EndsWith("Edm.DateTimeOffset")) {
				ret = 6;
			} else if (typeName.Equals("Edm.Time") || typeName.EndsWith("Edm.TimeOfDay")) {
				ret = 17;
			} else if (typeName.EndsWith("Edm.Double") || typeName.EndsWith("Edm.Single")) {
				ret = 8;
			} else if (typeName.EndsWith("Edm.Decimal")) {
				ret = 7;
			} else if (typeName.EndsWith("Edm.Byte") || typeName.EndsWith("Edm.SByte") || typeName.EndsWith("Edm.Int16") || typeName.EndsWith("Edm.Int32")) {
				ret = 11;
			} else if (typeName.EndsWith("Edm.Int64")) {
				ret = 12;
			} else if (typeName.EndsWith("Edm.Binary")) {
				ret = 1;
			} else if (useGuid && typeName.EndsWith("Edm.Guid")) {
				ret = 9;
			} else {
				ret = 16;
			}

			return ret;
		}

		public static string D(string first, string second) {
			string ret;
			// Checks run from widest to narrowest, and the first rank matched on either side wins:
			// D("Edm.Int32", "Edm.Decimal") gives Edm.Decimal. With no numeric match, the first
			// argument is returned unchanged.
			if (tEv.Ay(first, "Edm.Double") || tEv.Ay(second, "Edm.Double")) {
				ret = "Edm.Double";
			} else if (tEv.Ay(first, "Edm.Decimal") || tEv.Ay(second, "Edm.Decimal")) {
				ret = "Edm.Decimal";
			} else if (tEv.Ay(first, "Edm.Int64") || tEv.Ay(second, "Edm.Int64")) {
				ret = "Edm.Int64";
			} else if (tEv.Ay(first, "Edm.Int32") || tEv.Ay(second, "Edm.Int32")) {
				ret = "Edm.Int32";
			} else if (tEv.Ay(first, "Edm.Int16") || tEv.Ay(second, "Edm.Int16")) {
				ret = "Edm.Int16";
			} else if (tEv.Ay(first, "Edm.SByte") || tEv.Ay(second, "Edm.SByte")) {
				ret = "Edm.SByte";
			} else if (tEv.Ay(first, "Edm.Byte") || tEv.Ay(second, "Edm.Byte")) {
				ret = "Edm.Byte";
			} else {
				ret = first;
			}

			return ret;
		}
	}
}
