/*
 * Holds public string and bool fields and turns field a, a type name, into a short type keyword
 * through L(). The lookup table is static and is filled once, under a lock on itself, so all
 * instances share it. L() upper-cases a and looks it up; a name the table lacks raises a
 * "QueryException" built by PFa.q. Ag() returns a new PTD carrying f through C from this one.
 */
using System;

using dgq230Bj;
using dgr10B;
using dwk6j;
using dwb1k;

namespace dgp230B
{
	public class PTD : PHj
	{
		public string f = "";
		public string E = "";
		public string T = null;
		public string a = "";
		public string N = "";
		public bool X = true;
		public bool q = false;
		public bool u = false;
		public string s = "";
		public string C = null;
		public string cgk = null;

		/// <summary>
		/// Shared by all instances. It stays empty until the first GetTypeMap call fills it, and it
		/// is also the lock object.
		/// </summary>
		private static jsG<string, string> typeMap = new jsG<string, string>();

		/// <summary>
		/// Example: a = "tinyint" becomes "TINYINT" and yields "int"; a = "Numeric" yields
		/// "double", not "decimal". A null a fails in ToUpper with a NullReferenceException before
		/// any lookup.
		/// </summary>
		public string L()
		{
			string result = PTD.ToTypeName(this.a);
			return result;
		}

		private static jsG<string, string> GetTypeMap()
		{
			lock (PTD.typeMap)
			{
				// The fill runs only when G() reports zero, inside the lock, so concurrent first
				// callers do not add the entries twice; later calls return the map as is.
				if (PTD.typeMap.G() == 0)
				{
					PTD.typeMap.J("BIT", "bool");
					PTD.typeMap.J("TINYINT", "int");
					PTD.typeMap.J("SMALLINT", "int");
					PTD.typeMap.J("INT", "int");
					PTD.typeMap.J("INTEGER", "int");
					PTD.typeMap.J("DOUBLE", "double");
					PTD.typeMap.J("BIGINT", "long");
					PTD.typeMap.J("FLOAT", "double");
					PTD.typeMap.J("DECIMAL", "decimal");
					PTD.typeMap.J("NUMERIC", "double");
					PTD.typeMap.J("DATE", "datetime");
					PTD.typeMap.J("TIME", "datetime");
					PTD.typeMap.J("TIMESTAMP", "datetime");
					PTD.typeMap.J("DATETIME", "datetime");
					PTD.typeMap.J("VARCHAR", "string");
					PTD.typeMap.J("TEXT", "string");
					PTD.typeMap.J("NVARCHAR", "string");
					PTD.typeMap.J("LONGTEXT", "string");
					PTD.typeMap.J("CHAR", "string");
					PTD.typeMap.J("UUID", "string");
					PTD.typeMap.J("BINARY", "binary");
					PTD.typeMap.J("VARBINARY", "varbinary");
				}
			}
			jsG<string, string> result = PTD.typeMap;
			return result;
		}

		private static string ToTypeName(string dataType)
		{
			// Upper-casing makes the lookup case-insensitive, because every key in the table is
			// upper case; ToUpper uses the current culture.
			string upperType = dataType.ToUpper();
			jsG<string, string> map = PTD.GetTypeMap();
			string result;
			if (map.ContainsKey(upperType))
			{
				result = PTD.GetTypeMap().X(upperType);
			}
			else
			{
				string errorCode = "QueryException";
				string message = "The value [{0}] is not valid as a data type.";
				object[] arguments = new object[1];
				arguments[0] = upperType;
				throw PFa.q(errorCode, message, arguments);
			}
			return result;
		}

		public PTD()
		{
		}

		public object Ag()
		{
			PTD copy = new PTD();
			copy.f = this.f;
			copy.E = this.E;
			copy.T = this.T;
			copy.a = this.a;
			copy.N = this.N;
			copy.X = this.X;
			copy.q = this.q;
			copy.u = this.u;
			copy.s = this.s;
			copy.C = this.C;
			object result = copy;
			return result;
		}
	}
}
