/*
 * Holds a typed literal: an integer SQL type code, an ANY kind, the raw value, a culture and a
 * date format, and converts it to text, dates and numbers on demand. A literal built from text
 * derives its code from the kind, parsing numbers to choose 11, 12 or 7; a literal built from a
 * code derives its kind through KindOf. ANS wraps an ANg as an expression node, optionally named
 * as a parameter, and its copies clone the ANg. ANd stands for the "*" column, and ANO holds
 * statement text whose HD visits nothing.
 */
using System;
using System.Globalization;

namespace lordaro {
	using znIntVariables = System.Int32;
	using znLongVariables = System.Int64;
	using znFloatVariables = System.Single;
	using znDoubleVariables = System.Double;
	using znBooleanVariables = System.Boolean;
	using znObjectVariables = System.Object;

	public sealed class ANg : UBf {
		private System.Int32 sqlType;
		private ANY kind;
		private UmT column;
		private System.Object rawValue;
		private System.Globalization.CultureInfo culture;
		/// <summary>
		/// Lazily cached parse result of M(gH).
		/// </summary>
		private gH dateValue;
        /// <summary>
        /// Stays null for literals built from text, so N formats them without date patterns.
        /// </summary>
        private AVg format = null;

		public ANg(ANY a, string b) : this(a, b, System.Globalization.CultureInfo.InvariantCulture) {
		}

		/// <summary>
		/// Kind CR picks 11 when the text fits Int32, 12 when it only fits Int64, and 7 on parse
		/// failure, e.g. "3.5" gives 7 and "3000000000" gives 12; CQ gives 3 and every other kind
		/// gives 16.
		/// </summary>
		public ANg(ANY a, string b, System.Globalization.CultureInfo c) {
			kind = a;
			if (a == ANY.CR) {
				try {
					System.Object number = ANg.ParseInteger(b, c);
					if (number is System.Int32)
						sqlType = 11;
					else if (number is System.Int64)
						sqlType = 12;
					else
						sqlType = 7;
				} catch (System.Exception) {
					sqlType = 7;
				}
			} else if (a == ANY.CQ)
				sqlType = 3;
			else
				sqlType = 16;
			rawValue = b;
			culture = c;
		}

		/// <summary>
		/// Default format used when the typed constructor gets a null format.
		/// </summary>
		public static readonly AVg J = new AVg("yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null, null);

		public ANg(System.Int32 a, System.Object b, AVg c) : this(a, b, c, System.Globalization.CultureInfo.InvariantCulture, null) {
		}

		public ANg(System.Int32 a, System.Object b, AVg c, UmT f) : this(a, b, c, System.Globalization.CultureInfo.InvariantCulture, f) {
		}

		public ANg(System.Int32 a, System.Object b, AVg c, System.Globalization.CultureInfo f, UmT j) {
			sqlType = a;
			kind = ANg.KindOf(a, b);
			rawValue = b;
			culture = f;
			if (c != null)
				this.format = c;
			else
				this.format = ANg.J;
			column = j;
		}

		private ANg() {
		}

		public System.Int32 O() {
			return sqlType;
		}

		/// <summary>
		/// nullValue holds the text "NULL" and still counts as null because its kind is CO.
		/// </summary>
		public bool t() {
			return rawValue == null || kind == ANY.CO;
		}

		public ANY e() {
			return kind;
		}

		public UmT g() {
			return column;
		}

		public System.Object v() {
			return rawValue;
		}

		public string g(string a) {
			return M(a, culture);
		}

		public string M(string a, System.Globalization.CultureInfo b) {
			if (t())
				return a;
			else
				return ANg.N(rawValue, a, format, b);
		}

		/// <summary>
		/// gH values use pattern B, q or V according to Wb 0, 1 or 2, with q and V falling back to
		/// B; other Wb values fall through to the generic formatting.
		/// </summary>
		public static string N(System.Object value, string defaultValue, AVg dateFormat, System.Globalization.CultureInfo formatCulture) {
			if (value == null)
				return defaultValue;
			if (dateFormat != null) {
				if (value is gH) {
					gH date = (gH)value;
					int dateKind = date.Wb();
					if (dateKind == 0)
						return date.nK(dateFormat.B);
					else if (dateKind == 1)
						return date.nK(dateFormat.q != null ? dateFormat.q : dateFormat.B);
					else if (dateKind == 2)
						return date.nK(dateFormat.V != null ? dateFormat.V : dateFormat.B);
				} else if (value is YY && !dN.mo(dateFormat.V)) {
					YY.sp options = new YY.sp();
					options.f = dateFormat.V;
					return ((YY)value).nZ(options);
				}
			}
			// Floating-point and decimal values use the culture's number format, e.g. 1.5 with the
			// invariant culture gives "1.5"; everything else uses ToString.
			if (formatCulture != null && (value is System.Single || value is System.Double || value is System.Decimal)) {
				System.IFormatProvider provider = formatCulture.NumberFormat;
				return ((System.IFormattable)value).ToString(null, provider);
			} else {
				return value.ToString();
			}
		}

		/// <summary>
		/// A raw gH is returned directly without caching; a string that dN.mo accepts gives the
		/// default a; anything else is parsed once with gH.nP and served from dateValue afterwards.
		/// </summary>
		public gH M(gH a) {
			if (dateValue == null) {
				if (rawValue is gH) {
					return (gH)rawValue;
				} else if (rawValue is System.String && dN.mo((string)rawValue)) {
					return a;
				} else {
					string text = this.g(null);
					dateValue = gH.nP(text);
				}
			}
			return dateValue;
		}

		public znIntVariables h(znIntVariables a) {
			return dN.Lo(this.g(null), a, this.culture);
		}

		public znDoubleVariables s(znDoubleVariables a) {
			return dN.LE(this.g(null), a, this.culture);
		}

		public znFloatVariables Y(znFloatVariables a) {
			return dN.Li(this.g(null), a, this.culture);
		}

		/// <summary>
		/// Codes 2, 10 and 11 parse to Int32, 12 to Int64, and all others to decimal; null text
		/// returns a.
		/// </summary>
		public znObjectVariables N(znObjectVariables a) {
			string text = this.g(null);
			if (text == null)
				return a;
			if (sqlType == 2 || sqlType == 10 || sqlType == 11)
				return dN.Lo(text, 0, culture);
			else if (sqlType == 12)
				return dN.LV(text, 0L, culture);
			else
				return dN.LP(text, new System.Decimal(0), culture);
		}

		public znBooleanVariables r(znBooleanVariables a) {
			return dN.Me(this.g(null), a);
		}

		public static ANg Q() {
			return nullValue;
		}

		public static ANg h() {
			return emptyValue;
		}

		public static ANg I() {
			return trueValue;
		}

		public static ANg s() {
			return falseValue;
		}

		/// <summary>
		/// Null and DBNull are checked before the type code, so a null value is always kind CO.
		/// </summary>
		private static ANY KindOf(System.Int32 type, System.Object value) {
			if (value == null)
				return ANY.CO;
			else if (System.DBNull.Value.Equals(value))
				return ANY.CO;
			else if (type == 26 || type == 27)
				return ANY.CS;
			else if (type == 0 || type == 16 || type == 22 || type == 23)
				return ANY.CP;
			else if (type == 3)
				return ANY.CQ;
			else if (type == 2 || type == 7 || type == 8 || type == 10 || type == 11 || type == 12 || type == 15 || type == 21)
				return ANY.CR;
			else if (type == 5 || type == 6 || type == 17)
				return ANY.CS;
			else if (type == 1)
				return ANY.CT;
			else
				return ANY.CN;
		}

		private static System.Object ParseInteger(string text, System.Globalization.CultureInfo numberCulture) {
			// Hex text is always returned as Int64, so "0x10" yields a long and the constructor
			// assigns code 12.
			if (text.StartsWith("0x")) {
				return System.Convert.ToInt64(text, 16);
			} else {
				System.IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
				if (numberCulture != null)
					provider = numberCulture.NumberFormat;
				znLongVariables number = System.Convert.ToInt64(text, provider);
				// Values in Int32 range are parsed a second time so an Int32 is returned and the
				// constructor picks code 11.
				if (number >= System.Int32.MinValue && number <= System.Int32.MaxValue) {
					return System.Convert.ToInt32(text, provider);
				} else {
					return number;
				}
			}
		}

		private static readonly ANg nullValue = new ANg(ANY.CO, "NULL");
		private static readonly ANg emptyValue = new ANg(ANY.CP, "");
		private static readonly ANg trueValue = new ANg(ANY.CQ, "TRUE");
		private static readonly ANg falseValue = new ANg(ANY.CQ, "FALSE");

		/// <summary>
		/// Copies through the private constructor so every field, including culture and format, is
		/// carried over.
		/// </summary>
		public System.Object Sw() {
			ANg copy = new ANg();
			copy.CopyFrom(this);
			return copy;
		}

		private void CopyFrom(ANg source) {
			sqlType = source.sqlType;
			kind = source.kind;
			rawValue = source.rawValue;
			column = source.column;
			// The date is rebuilt from b() so the copy does not share a cached date object with
			// the source.
			dateValue = source.dateValue == null ? null : new gH(source.dateValue.b());
			format = source.format;
			culture = source.culture;
		}
	}

	/// <summary>
	/// Expression node wrapping an ANg with an optional parameter name, a flag and a tag.
	/// </summary>
	public sealed class ANS : UmC {
		private ANg literal;
		private readonly string name;
		private readonly znBooleanVariables flag;
		private readonly string tag;
		private static readonly ANS nullLiteral = new ANS(ANg.Q());
		private static readonly ANS trueLiteral = new ANS(ANg.I());
		private static readonly ANS falseLiteral = new ANS(ANg.s());

		public ANS(ANY a, string b) : this(null, new ANg(a, b)) {
		}

		public ANS(string a) : this(a, null) {
		}

		public ANS(ANg a) : this(null, a) {
		}

		public ANS(string a, ANg b) : this(a, false, b) {
		}

		public ANS(string a, znBooleanVariables b, ANg c) : this(a, b, c, null) {
		}

		public ANS(string a, znBooleanVariables b, ANg c, string e) {
			literal = c;
			name = a;
			flag = b;
			this.tag = e;
		}

		public znBooleanVariables Em() {
			return flag;
		}

		/// <summary>
		/// A missing literal reads as the shared null value.
		/// </summary>
		public override ANg SK() {
			if (literal == null)
				return ANg.Q();
			return literal;
		}

		public override znBooleanVariables SE() {
			return literal != null;
		}

		public znBooleanVariables EB() {
			return name != null && !name.Equals("");
		}

		public string EX() {
			return name;
		}

		public System.Object Ew() {
			if (literal != null)
				if (literal.t())
					return null;
				else
					return literal.v();
			else
				return null;
		}

		public string EG() {
			if (literal != null)
				return literal.g(null);
			else
				return null;
		}

		/// <summary>
		/// -99 marks a node without a literal.
		/// </summary>
		public znIntVariables EJ() {
			if (literal != null)
				return literal.O();
			else
				return -99;
		}

		/// <summary>
		/// The pattern comes from dN.Mc over a.SP() and "@{0}", and the argument from VSV.p over
		/// the name; an empty or null name passes an empty string.
		/// </summary>
		public string s(UmS a) {
			string pattern = dN.Mc(a.SP(), "@{0}");
			string parameterName = "";
			if (name != null && name.Length > 0) {
				parameterName = VSV.p(name, 1);
			}
			return dN.TJ(pattern, new string[] { parameterName });
		}

		public void g(ANg a) {
			literal = a;
		}

		/// <summary>
		/// The copy keeps the name and a cloned literal, while flag and tag take the constructor
		/// defaults false and null.
		/// </summary>
		public override System.Object Sw() {
			ANS copy = new ANS(name, null);
			copy.yB(this);
			return copy;
		}

		public ANS O(string a) {
			ANS copy = new ANS(a, null);
			copy.yB(this);
			return copy;
		}

		protected override void yB(UmC a) {
			ANS source = (ANS)a;
			literal = source.literal == null ? null : (ANg)source.literal.Sw();
		}

		public static ANS EH() {
			return nullLiteral;
		}

		public static ANS Ey() {
			return trueLiteral;
		}

		public static ANS ES() {
			return falseLiteral;
		}
	}

	/// <summary>
	/// The "*" column; it reports no literal and reads as the shared null value.
	/// </summary>
	internal sealed class ANd : UpV, UBp {
		public ANd() : base("*") {
		}

		public ANd(UzB a) : base(a, "*") {
		}

		/// <summary>
		/// True only for a string dN.mo does not accept that equals "*".
		/// </summary>
		public override bool Equals(string a) {
			return !dN.mo(a) && a.Equals("*");
		}

		public override znBooleanVariables SE() {
			return false;
		}

		public override ANg SK() {
			return ANg.Q();
		}

		public override System.Object Sw() {
			// Rebuilt with the same table d before yB copies the rest.
			ANd copy = new ANd(this.d);
			copy.yB(this);
			return copy;
		}
	}

	/// <summary>
	/// Statement holding only raw text; its HD visits nothing, so visitors find no tables or
	/// parameters in it.
	/// </summary>
	public class ANO : Uml {
		public ANO(string c, TI e) : base(e) {
			text = c;
		}

		private ANO(TI c) : base(c) {
		}

		private string text;

		public string g() {
			return text;
		}

		public override void HD(UlY c) {
		}

		public override System.Object Sw() {
			ANO copy = new ANO(null);
			copy.ym(this);
			return copy;
		}

		/// <summary>
		/// Base state is copied first, then the text.
		/// </summary>
		protected override void ym(Uml c) {
			base.ym(c);
			ANO source = (ANO)c;
			text = source.text;
		}
	}
}
