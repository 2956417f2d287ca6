/*
 * Describes a column definition through public fields and maps its data type name i to a target
 * type name through a shared lookup table that is filled lazily. ToTypeName upper-cases the input
 * and throws a QueryException for any name the table lacks.
 */
using System;

namespace sx230X
{
	public class Evc : EJs
	{
		public string L = "";
		public string G = "";
		public string car = null;
		public string i = "";
		public string d = "";
		public bool cat = true;
		public bool O = false;
		public bool g = false;
		public string q = "";
		public string M = null;
		public string s = null;
		public string f()
		{
			string returnString = ToTypeName(this.i);
			return returnString;
		}
		/// <summary>
		/// Shared by all instances and also used as its own lock. It stays empty until GetTypeMap
		/// first runs.
		/// </summary>
		private static dop<string, string> typeMap = new dop<string, string>();
		private static dop<string, string> GetTypeMap()
		{
			bool lockTaken = false;
			dop<string, string> returnDoc;
			try
			{
				System.Threading.Monitor.Enter((object) (typeMap), ref lockTaken);
				// The table is filled on first use while the monitor on it is held, so concurrent
				// first calls fill it only once.
				if(typeMap.g() == 0)
				{
					// Several SQL names lead to one target. For example, TINYINT, SMALLINT, INT
					// and INTEGER all give "int", NUMERIC gives "double", and DECIMAL gives
					// "decimal".
					typeMap.yJ("BIT", "bool");
					typeMap.yJ("TINYINT", "int");
					typeMap.yJ("SMALLINT", "int");
					typeMap.yJ("INT", "int");
					typeMap.yJ("INTEGER", "int");
					typeMap.yJ("DOUBLE", "double");
					typeMap.yJ("BIGINT", "long");
					typeMap.yJ("FLOAT", "double");
					typeMap.yJ("DECIMAL", "decimal");
					typeMap.yJ("NUMERIC", "double");
					typeMap.yJ("DATE", "datetime");
					typeMap.yJ("TIME", "datetime");
					typeMap.yJ("TIMESTAMP", "datetime");
					typeMap.yJ("DATETIME", "datetime");
					typeMap.yJ("VARCHAR", "string");
					typeMap.yJ("TEXT", "string");
					typeMap.yJ("NVARCHAR", "string");
					typeMap.yJ("LONGTEXT", "string");
					typeMap.yJ("CHAR", "string");
					typeMap.yJ("UUID", "string");
					typeMap.yJ("BINARY", "binary");
					typeMap.yJ("VARBINARY", "varbinary");
				}
			}
			finally
			{
				if(lockTaken)
				{
					System.Threading.Monitor.Exit((object) (typeMap));
				}
			}
			returnDoc = typeMap;
			return returnDoc;
		}
		private static string ToTypeName(string dataType)
		{
			// Upper-casing first makes "varchar" and "VARCHAR" both map to "string". A null i
			// throws here before the lookup.
			string upper = dataType.ToUpper();
			dop<string, string> map = GetTypeMap();
			string returnDoc;
			if(map.ContainsKey(upper))
			{
				returnDoc = GetTypeMap().v(upper);
			}
			else
			{
				throw EKU.a("QueryException", "The value [{0}] is not valid as a data type.", new object[] { upper });
			}
			return returnDoc;
		}
		public object lG()
		{
			Evc clone = new Evc();
			clone.L = this.L;
			clone.G = this.G;
			clone.car = this.car;
			clone.i = this.i;
			clone.d = this.d;
			clone.cat = this.cat;
			clone.O = this.O;
			clone.g = this.g;
			clone.q = this.q;
			clone.M = this.M;
			return clone;
		}
	}
}
