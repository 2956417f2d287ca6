/*
 * Builds a driver connection and registers the driver's static description. y creates settings, a
 * base provider and a provider, checks what the authentication scheme needs, then links a handler
 * to both and wraps it in the returned XFm. The static constructor fills J with capability flags,
 * quoting and function lists, maps procedure names in K to handler types, and adds rewrite objects
 * to Xhh.Q.
 */
using System;
using EvdeFen.Core;

namespace ruo230f
{
	internal class piF
	{
		public static dYw<string, Type> K = new dYw<string, Type>();

		public static dYw<string, Type> eav = new dYw<string, Type>();

		public static dco J = new dco();

		private static string leftQuote = "\"";

		private static string rightQuote = "\"";

		public static wi y(YN b, dca c)
		{
			Vo settings = new Vo(b);
			XsB baseProvider = new XsB(settings.l(), null);
			pNz provider = new pNz(settings, baseProvider);
			// NTLM needs a user unless IntegratedSecurity is true; Password and Kerberos always
			// need one; any other scheme is not checked here.
			string authScheme = b.TY("");
			if (qr.cj(authScheme, "NTLM"))
			{
				piF.Q(b, "NTLM");
			}
			else
			{
				bool needsUser = qr.Oy(new string[]
				{
					"Password",
					"Kerberos"
				}, authScheme, true);
				if (needsUser)
				{
					piF.k(b, authScheme);
				}
			}
			// The handler receives b before the provider receives the handler, so each holds the
			// other by the time y returns.
			baseProvider.k(2);
			Vz handler = new Vz(settings, provider);
			handler.M(b);
			provider.M(handler);
			XFm connection = new XFm(settings.l(), handler);
			wi result = connection;
			return result;
		}

		private static void Q(YN b, string c)
		{
			bool integratedSecurity = false;
			try
			{
				// An mF thrown while reading the value is swallowed, leaving integratedSecurity
				// false.
				integratedSecurity = qr.cV(b.TY("IntegratedSecurity"), false);
			}
			catch (mF)
			{
			}
			if (qr.Oz(b.TY("user")) && !integratedSecurity)
			{
				string text = prh.A("The Username is missing.", new object[0]);
				throw new Exception(text);
			}
		}

		private static void k(YN b, string c)
		{
			if (qr.Oz(b.TY("user")))
			{
				string text = prh.A("The Username is missing.", new object[0]);
				throw new Exception(text);
			}
		}

		static piF()
		{
			piF.J.t(dcV.DriverType, typeof(pUd));
			piF.J.t(dcV.SupportsBatchOperations, false);
			piF.J.t(dcV.SupportsTransactions, true);
			piF.J.t(dcV.DialectName, "General");
			piF.J.t(dcV.SupportsJoins, true);
			piF.J.t(dcV.SupportsSubqueries, true);
			piF.J.t(dcV.SupportsMultipleStatements, false);
			piF.J.t(dcV.SupportsAggregates, true);
			piF.J.t(dcV.SupportsUnion, true);
			piF.J.t(dcV.SupportsOrderBy, true);
			// Identifiers are wrapped in a double quote on both sides, e.g. "Orders".
			piF.J.t(dcV.IdentifierQuotePrefix, piF.leftQuote);
			piF.J.t(dcV.IdentifierQuoteSuffix, piF.rightQuote);
			piF.J.t(dcV.SupportsGroupBy, true);
			piF.J.t(dcV.StringFunctions, "CONCAT,INSERT,LEFT,LTRIM,LENGTH,LOCATE,LCASE,REPEAT,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,LOCATE_2,SOUNDEX,SPACE,BIT_LENGTH,CHAR_LENGTH,OCTET_LENGTH,POSITION");
			piF.J.t(dcV.NumericFunctions, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,MOD,SIGN,SIN,SQRT,TAN,PI,RAND,DEGREES,LOG10,POWER,RADIANS,ROUND,TRUNCATE");
			piF.J.t(dcV.TimeDateFunctions, "NOW,CURDATE,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,QUARTER,WEEK,YEAR,CURTIME,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF,DAYNAME,MONTHNAME,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,EXTRACT");
			piF.J.t(dcV.CatalogTerm, "database");
			piF.J.t(dcV.SupportsOuterJoins, true);
			piF.J.t(dcV.SupportsInnerJoins, true);
			piF.J.t(dcV.SupportsDistinct, true);
			piF.J.t(dcV.TypeMapper, new prt());
			// Xaq.g gets its own prt instance, separate from the one stored under TypeMapper.
			Xaq.g(new prt());
			piF.J.t(dcV.ExecutionMode, Xed.l);
			piF.J.t(dcV.SupportsBulkInsert, false);
			piF.J.t(dcV.SupportsBulkUpdate, false);
			piF.J.t(dcV.SupportsBulkDelete, false);
			piF.J.t(dcV.DateTimeFormat, "yyyy-MM-dd HH:mm:ss.fff");
			piF.J.t(dcV.RequiredConnectionProperties, new string[]
			{
				"Server",
				"Database"
			});
			piF.J.t(dcV.WildcardCharacter, "*");
			piF.J.t(dcV.SupportsParameters, true);
			piF.J.t(dcV.SensitiveProperties, "user,password");
			piF.J.t(dcV.SupportsMultipleResultSets, false);
			piF.J.t(dcV.SupportsQueryPassthrough, true);
			// Two names map to paG and one to pas; eav gets no entries here.
			piF.K.M("MELMETRO.SQLADOOPS.SQLREFRESHOAUTHTOKEN", typeof(paG));
			piF.K.M("MELMETRO.SQLADOOPS.SQLGETOAUTHACCESSTOKEN", typeof(paG));
			piF.K.M("MELMETRO.SQLADOOPS.SQLGETOAUTHAUTHORIZATIONURL", typeof(pas));
			piF.J.t(dcV.ColumnAliases, new string[]
			{
				"RefObjectName=BASE_OBJECT_NAME"
			});
			piF.J.t(dcV.TableTypeProvider, typeof(piY));
			piF.J.t(dcV.SqlCapability, "FullFunction");
			piF.J.t(dcV.QueryRewriteRules, new string[]
			{
				"FunctionSubstitute",
				"ReplaceAliasInProjection",
				"FormulaAlias",
				"ResolveTableAlias",
				"WrapSubExpr"
			});
			// These run once per application domain, when the static constructor runs on first use
			// of piF.
			Xhh.Q.Add(new pUL());
			Xhh.Q.Add(new pUe());
			Xhh.Q.Add(new pUK());
			Xhh.Q.Add(new pUm());
			Xhh.Q.Add(new pUB());
			Xhh.Q.Add(new pUq());
			Xhh.Q.Add(new pUw());
			Xhh.Q.Add(new pUG());
			Xhh.Q.Add(new pUj());
			Xhh.Q.Add(new pUs());
			Xhh.Q.Add(new pUF());
			Xhh.Q.Add(new pUY());
			Xhh.Q.Add(new pUi());
			Xhh.Q.Add(new pUN());
			Xhh.Q.Add(new pUU());
			Xhh.Q.Add(new pUt());
			Xhh.Q.Add(new pUa());
			Xhh.Q.Add(new pUr());
			Xhh.Q.Add(new pUh());
			Xhh.Q.Add(new pUo());
			Xhh.Q.Add(new pUV());
			Xhh.Q.Add(new pUz());
			Xhh.Q.Add(new ptc());
			Xhh.Q.Add(new ptX());
			Xhh.Q.Add(new ptd());
			Xhh.Q.Add(new ptp());
			Xhh.Q.Add(new ptL());
			Xhh.Q.Add(new pte());
			Xhh.Q.Add(new ptK());
			Xhh.Q.Add(new ptm());
			Xhh.Q.Add(new ptB());
			Xhh.Q.Add(new ptq());
			Xhh.Q.Add(new ptG());
			Xhh.Q.Add(new ptj());
			Xhh.Q.Add(new pts());
		}
	}
}
