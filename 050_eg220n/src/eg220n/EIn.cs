/*
 * Holds a column definition in public fields and maps its SQL type name in R to a type name
 * through a lazily filled static table. j upper-cases R and looks it up, throwing a QueryException
 * for an unknown type. XS copies every public field except e.
 */
using System;

namespace eg220n
{
	internal class EIn : Enf
	{

		private static bhw<string, string> dataTypes = new bhw<string, string>();

		public string epw = "";

		public string d = "";

		public string o = null;

		public string R = "";

		public string J = "";

		public bool A = true;

		public bool u = false;

		public bool T = false;

		public string Y = "";

		public string M = null;

		public string e = null;

		private static bhw<string, string> GetDataTypes()
		{
			bhw<string, string> result;
			lock (dataTypes)
			{
				// The table is filled on first use while a lock on the table itself is held, and
				// only while it is empty, so concurrent first callers fill it just once.
				if (dataTypes.g() == 0)
				{
					dataTypes.K("BIT", "bool");
					dataTypes.K("TINYINT", "int");
					dataTypes.K("SMALLINT", "int");
					dataTypes.K("INT", "int");
					dataTypes.K("INTEGER", "int");
					dataTypes.K("DOUBLE", "double");
					dataTypes.K("BIGINT", "long");
					dataTypes.K("FLOAT", "double");
					dataTypes.K("DECIMAL", "decimal");
					dataTypes.K("NUMERIC", "double");
					dataTypes.K("DATE", "datetime");
					dataTypes.K("TIME", "datetime");
					dataTypes.K("TIMESTAMP", "datetime");
					dataTypes.K("DATETIME", "datetime");
					dataTypes.K("VARCHAR", "string");
					dataTypes.K("TEXT", "string");
					dataTypes.K("NVARCHAR", "string");
					dataTypes.K("LONGTEXT", "string");
					dataTypes.K("CHAR", "string");
					dataTypes.K("UUID", "string");
				}
			}

			result = dataTypes;
			return result;
		}

		private static string ToTypeName(string dataType)
		{
			// ToUpper makes the lookup case-insensitive, e.g. "varchar" becomes VARCHAR and maps
			// to "string"; a null R throws NullReferenceException here.
			string key = dataType.ToUpper();
			bhw<string, string> types = GetDataTypes();
			string result;
			if (types.ContainsKey((object)key))
			{
				result = GetDataTypes().D(key);
			}
			else
			{
				string category = "QueryException";
				string message = "The value [{0}] is not valid as a data type.";
				object[] args = new object[1];
				args[0] = key;
				throw EVb.j(category, message, args);
			}

			return result;
		}

		public string j()
		{
			string result = ToTypeName(R);
			return result;
		}

		public object XS()
		{
			EIn copy = new EIn();
			copy.epw = this.epw;
			copy.d = this.d;
			copy.o = this.o;
			copy.R = this.R;
			copy.J = this.J;
			copy.A = this.A;
			copy.u = this.u;
			copy.T = this.T;
			copy.Y = this.Y;
			copy.M = this.M;
			object result = copy;
			return result;
		}
	}
}
