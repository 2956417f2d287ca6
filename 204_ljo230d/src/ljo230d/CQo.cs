/*
 * Column definition record with public fields. d() maps the type text in h to a type name through
 * a static map that is filled on first use.
 */
using System;

namespace ljo230d
{
	public class CQo : CEG
	{
		private static uav<string, string> typeMap = new uav<string, string>();

		public string K = "";

		public string x = "";

		public string Q = null;

		public string h = "";

		public string a = "";

		public bool f = true;

		public bool g = false;

		public bool s = false;

		public string cme = "";

		public string t = null;

		public string u = null;

		public string d()
		{
			string result = ToTypeName(h);
			return result;
		}

		/// <summary>
		/// The map is filled under a Monitor lock and only while it is empty, so concurrent first
		/// calls cannot add the entries twice. The lock is released only if it was actually taken.
		/// </summary>
		private static uav<string, string> GetTypeMap()
		{
			bool flag = false;
			uav<string, string> result;
			uav<string, string> lockObject = null;
			try
			{
				System.Threading.Monitor.Enter((object) (lockObject = CQo.typeMap), ref flag);
				if (CQo.typeMap.V() == 0)
				{
					CQo.typeMap.K("BIT", "bool");
					CQo.typeMap.K("TINYINT", "int");
					CQo.typeMap.K("SMALLINT", "int");
					CQo.typeMap.K("INT", "int");
					CQo.typeMap.K("INTEGER", "int");
					CQo.typeMap.K("DOUBLE", "double");
					CQo.typeMap.K("BIGINT", "long");
					CQo.typeMap.K("FLOAT", "double");
					CQo.typeMap.K("DECIMAL", "decimal");
					CQo.typeMap.K("NUMERIC", "double");
					CQo.typeMap.K("DATE", "datetime");
					CQo.typeMap.K("TIME", "datetime");
					CQo.typeMap.K("TIMESTAMP", "datetime");
					CQo.typeMap.K("DATETIME", "datetime");
					CQo.typeMap.K("VARCHAR", "string");
					CQo.typeMap.K("TEXT", "string");
					CQo.typeMap.K("NVARCHAR", "string");
					CQo.typeMap.K("LONGTEXT", "string");
					CQo.typeMap.K("CHAR", "string");
					CQo.typeMap.K("UUID", "string");
					CQo.typeMap.K("BINARY", "binary");
					CQo.typeMap.K("VARBINARY", "varbinary");
				}
			}
			finally
			{
				if (flag)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}

			result = CQo.typeMap;
			return result;
		}

		/// <summary>
		/// Upper-cases the text before the lookup, so "varchar" becomes "VARCHAR" and maps to
		/// "string", and "numeric" maps to "double". h must be non-null. Text outside the map, such
		/// as "VARCHAR(20)", throws QueryException.
		/// </summary>
		private static string ToTypeName(string b)
		{
			string text = b.ToUpper();
			uav<string, string> map = CQo.GetTypeMap();
			string result;
			if (map.ContainsKey(text))
			{
				result = CQo.GetTypeMap().o(text);
			}
			else
			{
				throw CWK.P("QueryException",
					"The value [{0}] is not valid as a data type.",
					new object[]
					{
						text
					});
			}

			return result;
		}

		/// <summary>
		/// Field-by-field copy of every field.
		/// </summary>
		public object WO()
		{
			CQo cQo = new CQo();
			cQo.K = K;
			cQo.x = x;
			cQo.Q = Q;
			cQo.h = h;
			cQo.a = a;
			cQo.f = f;
			cQo.g = g;
			cQo.s = s;
			cQo.cme = cme;
			cQo.t = t;
			cQo.u = u;
			object result = cQo;
			return result;
		}
	}
}
