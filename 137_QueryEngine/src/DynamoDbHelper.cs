/*
 * Static helpers that turn connection options into DynamoDB HTTP requests and query parts.
 * ItemLoader and ScanOperation call CreateErrorHandler, ResolveEndpoint and SignRequest in that
 * order to build, aim and sign a JSON POST whose x-amz-target names the operation. The other
 * helpers read option defaults, rewrite query expressions, give unique column names, map type
 * codes and build nested attribute paths.
 */
using System;

namespace QueryEngine
{
	class DynamoDbHelper
	{
		public static HttpRequest CreateErrorHandler(DataConnection a)
		{
			HttpRequest b = DbUtilities.GetHttpOptions(a);

			// /json/message and /json/__type are the fields of the DynamoDB JSON error body; the
			// list below holds the throttling and limit exception type names passed to VV.
			b.ex("/json/message");

			b.eJ("/json/__type");
			b.VV
			(
				new string[]
				{
					"com.amazonaws.dynamodb.v20120810#ProvisionedThroughputExceededException",
					"com.amazonaws.dynamodb.v20120810#RequestLimitExceeded",
					"com.amazonaws.dynamodb.v20120810#LimitExceededException",
					"com.amazonaws.dynamodb.v20120810#ItemCollectionSizeLimitExceededException",
					"com.amazonaws.dynamodb.v20120810#ThrottlingException"
				}
			);

			return b;
		}

		public static void SignRequest(HttpRequest a, DataConnection b, string e, string f, string g)
		{
			// Keys, optional token and region are all read from the node that
			// CredentialResolver.ApplyCredentials fills from the connection.
			IDocumentNode h = ResultRowFactory.g();
			CredentialResolver.ApplyCredentials(h, b);

			string i = h.Gq("AccessKey");
			string k = h.Gq("SecretKey");

			string m = h.Gq("SecurityToken");
			string o = RegionHelper.A(h.Gq("Region"));
			
			// The request time comes from TimeValueBox.I() unless StringUtil.wF rejects
			// HMACDateTime, in which case that option is parsed through TimeValueBox.M, giving a
			// fixed time.
			TimeValueBox q = TimeValueBox.I();

			if (!StringUtil.wF(b.GetOptionString("HMACDateTime")))
			{
				q = TimeValueBox.M(b.GetOptionString("HMACDateTime"));
			}
			
			// Headers are set before RegionHelper.C is called, because that call receives a.Vw()
			// and a.eB() read after them. The target joins the prefix with operation g, so GetItem
			// gives DynamoDB_20120810.GetItem.
			a.eB("application/x-amz-json-1.0");
			a.yu("x-amz-target", "DynamoDB_20120810." + g);
			a.yu("x-amz-dynamodb-version", "2012-08-10");
			a.yu("x-amz-date", q.oK(""));
			
			// The token header is sent only when the credentials include one, while the name is
			// added to a.Rn() in either case.
			if (!StringUtil.wF(m))
			{
				a.yu("x-amz-security-token", m);
			}

			a.Rn().Add("x-amz-security-token");

			// The string built from the service name, keys, time, region, method e and payload f
			// goes to a.A; callers pass the same text they later send as the body.
			string r = RegionHelper.C("dynamodb", i, k, q, o, e, a.Vw(), f, a.eB());
			
			a.A(r);
		}

		public static string ResolveEndpoint(DataConnection a)
		{
			string b = a.GetOptionString("AWSRegion");
			string e = a.GetOptionString("Domain");

			// The region goes through RegionHelper.A unless StringUtil.wF holds for it.
			if (!StringUtil.wF(b))
			{
				b = RegionHelper.A(b);
			}
			
			if (b != null && b.StartsWith("cn-") && e.Equals("amazonaws.com"))
			{
				e = "amazonaws.com.cn";
			}

			string f = a.GetOptionString("url");

			if (StringUtil.wF(f))
			{
				f = "https://dynamodb." + b + "." + e;
			}
			else
			{
				if (!f.StartsWith("http://") && !f.StartsWith("https://"))
				{
					f = "https://" + f;
				}
			}

			string g = f;
			
			return g;
		}

		public static char GetSeparatorChar(DataConnection a)
		{
			char b = '.';

			string e = a.GetOptionString("SeparatorCharacter");

			if (!StringUtil.wF(e))
			{
				// Only the first character of the option counts, so ";;" gives ';'; otherwise the
				// separator stays '.'.
				b = e[0];
			}

			char f = b;

			return f;
		}

		public static string RunExpression(CommandParameter a, ColumnMetadataCollection b)
		{
			try
			{
				// Text comes from a DmlStatementBuilder set to ExpressionRewriter.ParameterFormat;
				// any failure is rethrown as WrappedException.
				DmlStatementBuilder h = new DmlStatementBuilder(SqlDialect.U(), b);
				h.Cs(ExpressionRewriter.ParameterFormat);
				h.C(a.U());

				string f = h.C();

				return f;
			}
			catch (Exception g)
			{
				throw new WrappedException(g);
			}
		}

		public static void ConvertAndWrite(DataConnection a, ColumnMetadataCollection b, CommandParameter e)
		{
			// The table list, separator and autodetectindex flag (passed true as default)
			// configure every ExpressionRewriter below.
			TableList f = a.QueryTables(a.GetCatalogName(), a.GetSchemaName(), null);
			char g = GetSeparatorChar(a);
			bool h = StringUtil.Ax(a.GetOptionString("autodetectindex"), true);

			try
			{
				CommandParameter i = e.BN();

				ExpressionRewriter k = new ExpressionRewriter(f, b, g, h, "");
				// The first pass visits i, taken from e.BN(), only to gather index information; e
				// itself is rewritten by the later pass.
				k.Visit(i);

				if (!StringUtil.wF(k.GetIndexName()))
				{
					// An index name reported by the first pass wins and drives the rewrite of e.
					new ExpressionRewriter(f, b, g, h, k.GetIndexName()).Visit(e);
				}
				else if (h)
				{
					string m = "";

					SyncHashtable<string, int> o = k.GetIndexCounts();
					int q = k.GetIndexMatchCount();

					// m stays empty when exactly one match was counted and more than one index is
					// known; otherwise it takes the first snapshot key whose count equals the
					// match count. For example, counts {A:2, B:1} with match count 1 leave m
					// empty, while {A:1} with match count 1 picks A.
					if (q != 1 || o.GetCount() <= 1)
					{
						KeyEnumerator r = o.GetKeySnapshot();
						
						while (r.NN())
						{
							string s = (string) r.NP();

							if (q.CompareTo(o.Get(s)) == 0)
							{
								m = s;

								break;
							}
						}
					}
					
					new ExpressionRewriter(f, b, g, true, m).Visit(e);
				}
				else
				{
					new ExpressionRewriter(f, b, g, false, "").Visit(e);
				}
			}
			catch (Exception t)
			{
				// Any failure while rewriting becomes a CdcException with code "500".
				throw new CdcException("500", StringUtil.jE(t));
			}
		}

		public static bool FlattenObjects(DataConnection a)
		{
			bool b = a.GetBoolOption("FlattenObjects", false);

			return b;
		}

		public static bool IsFlexibleSchema(DataConnection a)
		{
			bool b = a.GetBoolOption("FlexibleSchema", true);

			return b;
		}

		public static int GetFlattenArrays(DataConnection a)
		{
			int b = a.GetIntOption("FlattenArrays", 0);

			return b;
		}

		public static JsonArray FindAttribute(ColumnMetadataCollection a, string b, OperationType e)
		{
			// Returns two items: the name to use and the matching column, or b and null when no
			// column's mf() matches.
			string f = b;
			IColumnInfo g = null;

			IColumnInfo[] m = a.GetAllColumns();

			for (int o = 0; o < m.Length; o++)
			{
				IColumnInfo h = m[o];

				if (StringUtil.Ay(h.mf(), f))
				{
					// Updates take "other:fullpath" and other operations "other:apiname"; either
					// falls back to mf() when StringUtil.wF holds for it.
					if (e == OperationType.Update)
					{
						f = h.cD("other:fullpath");
					}
					else
					{
						f = h.cD("other:apiname");
					}

					if (StringUtil.wF(f))
					{
						f = h.mf();
					}

					g = h;

					break;
				}
			}

			JsonArray i = new JsonArray();
			i.Add(f);
			i.Add(g);

			JsonArray k = i;

			return k;
		}

		public static ConnectionContext3 CreateUniqueNames(ItemList<string> a)
		{
			ConnectionContext3 b = new ConnectionContext3();
			ConnectionContext3 e = new ConnectionContext3();
			ConnectionContext3 f = new ConnectionContext3();

			foreach (string g in a)
			{
				// All lowercased input names are registered first, so a generated suffix never
				// takes a name that appears in the list itself.
				f.R(g.ToLower(), "");
			}

			foreach (string h in a)
			{
				string i = h.ToLower();

				// Names are compared lowercased, and each repeat gets the first free _k from 2 up.
				// For example, Id, id, id_2 map to Id, id_3, id_2, because id_2 is already an
				// input name.
				if (e.ContainsKey(i))
				{
					int k;

					for (k = 2; e.ContainsKey(i + "_" + k) || f.ContainsKey(i + "_" + k); k++)
					{
					}

					e.R(i + "_" + k, "");

					b.R(h, h + "_" + k);
				}
				else
				{
					e.R(i, "");

					b.R(h, h);
				}
			}

			ConnectionContext3 m = b;

			return m;
		}

		public static DataKind MapTypeCode(int a)
		{
			DataKind b, e;

			// Only codes 7 and 8 get their own kind; every other code maps to String.
			switch (a)
			{
				case 7:
					b = DataKind.Binary;
					break;
				case 8:
					b = DataKind.Number;
					break;
				default:
					b = DataKind.String;
					break;
			}

			e = b;

			return e;
		}

		public static int GetMappedCode(DataKind a)
		{
			// Kinds other than Null, Boolean, Binary and Number all map to TypeMap<TypeKind>.k.
			int b, e;

			if (a == DataKind.Null)
			{
				b = TypeMap<TypeKind>.dgr;
			}
			else if (a == DataKind.Boolean)
			{
				b = TypeMap<TypeKind>.dgt;
			}
			else if (a == DataKind.Binary)
			{
				b = TypeMap<TypeKind>.dgs;
			}
			else if (a == DataKind.Number)
			{
				b = TypeMap<TypeKind>.N;
			}
			else
			{
				b = TypeMap<TypeKind>.k;
			}

			e = b;

			return e;
		}

		public static string BuildAttributeValue(string a, char b, string e)
		{
			const string f = ".";

			SqlBuilder g = new SqlBuilder();
			
			// Segments for which StringUtil.ma throws no CdcException count as list positions and
			// the rest as map keys. A final position uses SS, and e follows only a final map key.
			// If h is a, 0, b and e is S, Py receives a . L [ 0 ] . M . b . S.
			string[] h = StringUtil.wx(a, b);
			 
			for (int i = 0; i < h.Length; i++)
			{
				bool k = false;

				try
				{
					StringUtil.ma(h[i]);

					k = true;
				}
				catch (CdcException)
				{
				}

				bool o = h.Length - 1 == i;
				
				if (k)
				{
					if (o)
					{
						g.Py("SS").Py("[").Py(h[i]).Py("]");
					}
					else
					{
						g.Py("L").Py("[").Py(h[i]).Py("]").Py(f);
					}
				}
				else
				{
					// Each map key after the first segment is preceded by M and a dot.
					if (i > 0)
					{
						g.Py("M").Py(f);
					}

					g.Py(h[i]).Py(f);

					if (o)
					{
						g.Py(e);
					}
				}
			}

			string q = g.ToString();

			return q;
		}

		public static int GetMaxThreads(DataConnection a)
		{
			// 5 is the value passed to StringUtil.Aq alongside MaxThreads, as 2000 is for PageSize
			// below.
			int b = StringUtil.Aq(a.GetOptionString("MaxThreads"), 5);

			return b;
		}

		public static int GetPageSize(DataConnection a)
		{
			int b = StringUtil.Aq(a.GetOptionString("PageSize"), 2000);

			return b;
		}

		public static bool UseConsistentReads(DataConnection a)
		{
			bool b = a.GetBoolOption("UseConsistentReads", false);

			return b;
		}

		public static bool HasTestFileSettings(DataConnection a)
		{
			// True when either test-file option passes the wF check.
			bool b = !StringUtil.wF(a.GetOptionString("HTTPTestFile")) || !StringUtil.wF(a.GetOptionString("GenerateHTTPTestFile"));

			return b;
		}

		public static bool UseBatchWriteItem(DataConnection a)
		{
			bool b = a.GetBoolOption("UseBatchWriteItemOperation", false);

			return b;
		}

		public static CommandParameter ParseExpression(string a)
		{
			SqlBuilder b = new SqlBuilder();

			// Each backslash is doubled before CommandParameter.A parses the text, so a\b reaches
			// it as a\\b.
			for (int e = 0; e < a.Length; e++)
			{
				char f = a[e];

				if (f == '\\')
				{
					b.Py('\\');
				}

				b.Py(f);
			}

			a = b.ToString();

			CommandParameter g = CommandParameter.A(a);
			
			// A non-null g.C() after parsing raises a CdcException instead of returning the
			// parameter.
			if (g.C() != null)
			{
				throw new CdcException("", StringUtil.jE(g.C()));
			}

			CommandParameter h = g;
			
			return h;
		}
	}
}
