/*
 * Static helpers for the SuiteQL queries. X and d set up a POST request to the SuiteQL endpoint,
 * with OAuth values copied from the connection. C builds the authentication value, either an OAuth
 * 1.0 signature or a Bearer token. r rewrites a query into one against deletedrecord. Q and C read
 * the fetch-size and union-per-request limits from settings, j hands out unique keys, N detects
 * aggregate columns, and b forms the string id under which one page of a query is written.
 */
using System;

namespace dno220A
{
	internal class BNS
	{
		// path
		public static string X(string accountId, int limit, int offset)
		{
			Uvf builder = new Uvf(200);
			string result;
			bool isEmpty = ap.uW(accountId);
			if (!isEmpty)
			{
				// Unless ap.uW flags the account id, it is lower-cased and its underscores become
				// hyphens.
				accountId = accountId.ToLower().Replace('_', '-');
			}
			// The result has no scheme. For example, "123_SB1" with limit 500 and offset 0 gives
			// "123-sb1.suitetalk.api.netsuite.com/services/rest/query/v1/suiteql?limit=500&offset=0".
			builder.cw("").cw(accountId).cw(".suitetalk.api.netsuite.com/services/rest/query/v1/suiteql?limit=").cw((object)limit).cw("&offset=").cw((object)offset);
			result = builder.ToString();
			return result;
		}
		// buildHeader
		public static void d(UHE request, lM connection, string postData)
		{
			// Sets the prefer: transient header. Then it sets the values the request reads: items
			// repeat at /json/items, postData is the POST body, and the four OAuth values come
			// from the connection.
			request.tn("header:name", "prefer");
			request.tn("header:value", "transient");
			ap.fQ(request, BiW.N, BiW.e);
			request.tg("repeatpath", "/json/items");
			request.tg("postdata", postData);
			request.tg("httpmethod", "POST");
			request.tg("client_id", connection.mc("oauthclientid"));
			request.tg("client_secret", connection.mc("oauthclientsecret"));
			request.tg("token", connection.mc("oauthaccesstoken"));
			request.tg("token_secret", connection.mc("oauthaccesstokensecret"));
		}
		// buildAuthenticationHeader
		protected internal static string C(UJv context, UHE request, string method)
		{
			lM connection = (lM)context.JH("connection");
			BMK signer;
			string realm;
			string result;
			// Signing is used only when BMC.i gives "1.0" for the connection and ap.uW does not
			// flag the context's client_id. Otherwise a Bearer value is built from the access
			// token, or an empty string when ap.uW flags that token.
			bool check = !ap.IO(BMC.i(connection), "1.0") || ap.uW(context.Jt("client_id"));
			if (!check)
			{
				signer = BMK.kA(request);
				signer.kf(context);
				signer.Yi("HMAC-SHA256");
				realm = BMq.G(context.Jt("accountid"));
				// The realm from BMq.G of the account id is appended after the signed value from
				// BXZ.C.
				result = BXZ.C(signer, method, context.Jt("url")) + ",realm=\"" + realm + "\"";
			}
			else
			{
				check = ap.uW(connection.mc("oauthaccesstoken"));
				if (!check)
				{
					result = "Bearer " + connection.mc("oauthaccesstoken");
				}
				else
				{
					result = "";
				}
			}
			return result;
		}
		// generateKey
		public static string j(UEM<string, string> keys, string baseName)
		{
			string key = baseName;
			int suffix = 2;
			while (true)
			{
				// Keys are tested in lower case but stored as generated. With "name" and "name2"
				// present, "Name" and "Name2" are taken, so "Name3" is registered and returned.
				bool isFree = !keys.ContainsKey((object)key.ToLower());
				if (!isFree)
				{
					key = string.Concat((object)baseName, (object)suffix);
					suffix++;
				}
				else
				{
					// Registering the key makes later calls with the same dictionary skip it.
					keys.L(key, "");
					break;
				}
			}
			string result = key;
			return result;
		}
		// modifyDelCondition
		public static yii r(yii query)
		{
			// The text comes from M() when present, else from oN(). When oN() is null, this
			// reparsed copy is what gets adjusted below.
			string sql = query.M() != null ? query.M().ToString() : query.oN().ToString();
			yii result = yii.j(sql);
			string[] condition;
			string tableName;
			yii output;
			bool check = query.oN() == null;
			if (!check)
			{
				// BRB.P yields the operator and value of the lastmodifieddate condition. Without
				// that condition, every deleted record of the type is selected.
				condition = BRB.P(query.oN().Ol(), "lastmodifieddate");
				tableName = query.oN().pz().d().ToLower();
				check = !(condition == null);
				if (!check)
				{
					result = yii.j("SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '" + tableName.Replace("'", "''") + "'");
				}
				else
				{
					// Quotes are doubled in both values. Table Customer with condition {">", "v"}
					// gives: SELECT name AS entityid FROM deletedrecord WHERE recordtypeid =
					// 'customer' AND DeletedDate > 'v'.
					string[] parts = new string[7];
					parts[0] = "SELECT name AS entityid FROM deletedrecord WHERE recordtypeid = '";
					parts[1] = tableName.Replace("'", "''");
					parts[2] = "' AND DeletedDate ";
					parts[3] = condition[0];
					parts[4] = " '";
					parts[5] = condition[1] == null ? null : condition[1].Replace("'", "''");
					parts[6] = "'";
					result = yii.j(string.Concat(parts));
				}
			}
			result.M().y((yRi)null);
			result.M().G(null);
			// A yNN of kind 4 with text "1" is added to OR() only when there is no aggregate
			// column, OR() is empty and Ol() is null.
			check = !N(result.M().Ok()) || result.M().OR().W() != 0 || result.M().Ol() != null;
			if (!check)
			{
				result.M().OR().Add(new yNN(new yNi((yNC)4, "1")));
			}
			output = result;
			return output;
		}
		// hasAggregate
		public static bool N(yRM<yRN> columns)
		{
			bool notAggregate;
			using (yRR<yRN> enumerator = columns.P())
			{
				while (enumerator.MoveNext())
				{
					yRN column = enumerator.Current;
					// Only yoX columns whose name matches one of six aggregate names under ap.IO
					// count. The first match returns true, and an empty list gives false.
					notAggregate = !(column is yoX) || !ap.IO("MAX", column.X()) && !ap.IO("MIN", column.X()) && !ap.IO("AVG", column.X()) && !ap.IO("MEDIAN", column.X()) && !ap.IO("SUM", column.X()) && !ap.IO("COUNT", column.X());
					if (!notAggregate)
					{
						return true;
					}
				}
			}
			return false;
		}
		// getDefaultVariableFetchSize
		public static int Q(ND settings)
		{
			// 100000 is used when settings is null, and it is the fallback passed with
			// _countlimit.
			int value = 100000;
			int result;
			bool isNull = settings == null;
			if (!isNull)
			{
				value = settings.xl("_countlimit", value);
			}
			result = value;
			return result;
		}
		// getMaxUnionStatementsPerRequest
		public static int C(ND settings)
		{
			// 100 is used when settings is null, and it is the fallback passed with
			// _maxUnionStatementsPerRequest.
			int value = 100;
			int result;
			bool isNull = settings == null;
			if (!isNull)
			{
				value = settings.xl("_maxUnionStatementsPerRequest", value);
			}
			result = value;
			return result;
		}
		// generateCachingSearchId
		public static string b(string sql, int offset, bool isAll)
		{
			string result;
			// string.Concat uses the ToString forms, so ("SELECT 1", 200, false) gives "SELECT
			// 1_evdefen_separator_200_evdefen_separator_False".
			object[] parts = new object[5];
			parts[0] = sql;
			parts[1] = "_evdefen_separator_";
			parts[2] = offset;
			parts[3] = "_evdefen_separator_";
			parts[4] = isAll;
			result = string.Concat(parts);
			return result;
		}
	}
}
