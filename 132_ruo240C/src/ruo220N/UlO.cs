/*
 * Holds static driver settings and builds the query parser chain. The static constructor runs
 * once, before first use. It fills r with capability settings, maps three function names in k to
 * handler types, and registers UYY as the type mapper both in r and through ROH.q. It also appends
 * handler objects to the shared RiU.k list and leaves G empty. K wraps a connection made from the
 * context in a text parser, a UHa literal parser, an iO parser and finally RHw, and returns the
 * outermost one.
 */
using System;

namespace ruo220N {
	internal class UlO {
		
		public static nHt<string, Type> k;
		public static nHt<string, Type> G;

		public static RaY r;

		/// <summary>
		/// Prefix and suffix are both a double quote, so identifiers are written as "name".
		/// </summary>
		private static string quotePrefix = "\"";
		private static string quoteSuffix = "\"";
		public static lt K(FQ ca, RaM d) {
			iw conn = new iw((Fl)ca);
			RlO txtParser = new RlO(conn.m(), null);

			lt origLiteralParser = new UHa(conn, txtParser);

			txtParser.i(2);
			iO sqlAdooParser = new iO(conn, origLiteralParser);
			lt result = new RHw(conn.m(), sqlAdooParser);
			return result;
		}

		static UlO() {

			k = new nHt<string, Type>();
			G = new nHt<string, Type>();
			r = new RaY();
			r.E(Raw.ConnectionType, typeof(UHD));
			// ReadOnly is false, yet insert, update and delete support are each set to false
			// further down.
			r.E(Raw.ReadOnly, false);
			r.E(Raw.SupportsBatch, true);
			r.E(Raw.CapabilityProfile, "General");
			r.E(Raw.SupportsJoins, true);
			r.E(Raw.SupportsGroupBy, true);
			r.E(Raw.SupportsOuterJoins, false);
			r.E(Raw.SupportsOrderBy, true);
			r.E(Raw.SupportsSubqueries, true);
			r.E(Raw.SupportsStoredProcedures, true);
			r.E(Raw.IdentifierQuotePrefix, quotePrefix);
			r.E(Raw.IdentifierQuoteSuffix, quoteSuffix);
			r.E(Raw.SupportsAggregates, true);
			r.E(Raw.StringFunctions, "CONCAT,INSERT,LEFT,LTRIM,LENGTH,LOCATE,LCASE,REPEAT,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,LOCATE_2,SOUNDEX,SPACE,BIT_LENGTH,CHAR_LENGTH,OCTET_LENGTH,POSITION");
			r.E(Raw.NumericFunctions, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,MOD,SIGN,SIN,SQRT,TAN,PI,RAND,DEGREES,LOG10,POWER,RADIANS,ROUND,TRUNCATE");
			r.E(Raw.TimeDateFunctions, "NOW,CURDATE,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,QUARTER,WEEK,YEAR,CURTIME,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF,DAYNAME,MONTHNAME,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,EXTRACT");
			r.E(Raw.CatalogTerm, "database");
			r.E(Raw.SupportsDistinct, true);
			r.E(Raw.SupportsUnion, true);
			r.E(Raw.SupportsParameters, true);
			r.E(Raw.SupportsLimit, true);
			r.E(Raw.TypeMapper, new UYY());
			ROH.q(new UYY());
			r.E(Raw.NullCollation, Rjk.bly);
			r.E(Raw.SupportsInsert, false);
			r.E(Raw.SupportsUpdate, false);
			r.E(Raw.SupportsDelete, false);
			// Format for date-time text, down to three fraction digits of a second.
			r.E(Raw.DateTimeFormat, "yyyy-MM-dd HH:mm:ss.fff");
			string[] requiredProperties = new string[2];
			requiredProperties[0] = "Server";
			requiredProperties[1] = "Database";
			// Connection settings must name at least Server and Database.
			r.E(Raw.RequiredProperties, requiredProperties);
			r.E(Raw.ColumnWildcard, "*");
			r.E(Raw.PassthroughQueries, true);
			r.E(Raw.SensitiveProperties, "user,password");
			r.E(Raw.LiteralsOnly, false);
			// k maps these three function names to handler types: two to UFS and one to UFH.
			k.E("MELMETRO.SQLADOOPS.SQLREFRESHOAUTHTOKEN", typeof(UFS));
			k.E("MELMETRO.SQLADOOPS.SQLGETOAUTHACCESSTOKEN", typeof(UFS));
			k.E("MELMETRO.SQLADOOPS.SQLGETOAUTHAUTHORIZATIONURL", typeof(UFH));
			r.E(Raw.FunctionSupportLevel, "FullFunction");
			string[] substitutes = new string[1];
			substitutes[0] = "FunctionSubstitute";
			r.E(Raw.FunctionHandlers, substitutes);
			// Adds 35 handler instances to the shared static RiU.k list. Because this runs in the
			// static constructor, the list gains them once per application domain, the first time
			// UlO is used.
			RiU.k.Add(new UMj());
			RiU.k.Add(new UMR());
			RiU.k.Add(new UMn());
			RiU.k.Add(new UMU());
			RiU.k.Add(new UMX());
			RiU.k.Add(new UMt());
			RiU.k.Add(new UMQ());
			RiU.k.Add(new UMS());
			RiU.k.Add(new UMl());
			RiU.k.Add(new UMH());
			RiU.k.Add(new UMM());
			RiU.k.Add(new UMe());
			RiU.k.Add(new UMF());
			RiU.k.Add(new UMY());
			RiU.k.Add(new UMw());
			RiU.k.Add(new UMO());
			RiU.k.Add(new UMk());
			RiU.k.Add(new UMg());
			RiU.k.Add(new UMc());
			RiU.k.Add(new UMp());
			RiU.k.Add(new UMi());
			RiU.k.Add(new UMa());
			RiU.k.Add(new UMb());
			RiU.k.Add(new UMV());
			RiU.k.Add(new UMD());
			RiU.k.Add(new UMz());
			RiU.k.Add(new Uej());
			RiU.k.Add(new UeR());
			RiU.k.Add(new Uen());
			RiU.k.Add(new UeU());
			RiU.k.Add(new UeX());
			RiU.k.Add(new Uet());
			RiU.k.Add(new UeS());
			RiU.k.Add(new Uel());
			RiU.k.Add(new UeH());
		}
	}
}
