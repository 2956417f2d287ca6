using System;
namespace dxo200P
{
	/// <summary>
	/// Class represents type information about a column in a database resource.
	/// </summary>
	public class OxI : OFq
	{
		/// <summary>
		/// Gets the target type name for the raw type name of the column.
		/// </summary>
		public string B()
		{
			string toRet = OxI.ToTargetTypeName(this.o);
			return toRet;
		}

		/// <summary>
		/// Maps SQL type names to target type names, filling the map on first use.
		/// </summary>
		private static RON<string, string> GetTypeMap()
		{
			bool tmpInitLocked = false;
			RON<string, string> result, toLock = null;
			try
			{
				// Locking on the static map itself keeps two threads from filling it at once. The
				// fill runs only while W() reports 0, so it happens once.
				System.Threading.Monitor.Enter(toLock = OxI.typeMap, ref tmpInitLocked);
				if (OxI.typeMap.W() == 0)
				{
					OxI.typeMap.i("BIT", "bool");
					OxI.typeMap.i("TINYINT", "int");
					OxI.typeMap.i("SMALLINT", "int");
					OxI.typeMap.i("INT", "int");
					OxI.typeMap.i("INTEGER", "int");
					OxI.typeMap.i("DOUBLE", "double");
					OxI.typeMap.i("BIGINT", "long");
					OxI.typeMap.i("FLOAT", "double");
					OxI.typeMap.i("DECIMAL", "decimal");
					OxI.typeMap.i("NUMERIC", "double");
					OxI.typeMap.i("DATE", "datetime");
					OxI.typeMap.i("TIME", "datetime");
					OxI.typeMap.i("TIMESTAMP", "datetime");
					OxI.typeMap.i("DATETIME", "datetime");
					OxI.typeMap.i("VARCHAR", "string");
					OxI.typeMap.i("TEXT", "string");
					OxI.typeMap.i("NVARCHAR", "string");
					OxI.typeMap.i("LONGTEXT", "string");
					OxI.typeMap.i("CHAR", "string");
				}
			}
			finally	{
				// Exit only if Enter actually took the lock, so a failed Enter does not release a
				// lock this thread never held.
				if (tmpInitLocked == true)
				{
					System.Threading.Monitor.Exit(toLock);
				}
			}
			result = OxI.typeMap;
			return result;
		}

		/// <summary>
		/// Returns the target type name for a SQL type name as found in the
		/// type map, and throws a query exception for an unknown type.
		/// </summary>
		/// <param name="a">
		/// The SQL type name.
		/// </param>
		private static string ToTargetTypeName(string a)
		{
			// Upper-casing makes the lookup case-insensitive: "varchar" finds "VARCHAR" and yields
			// "string". The default empty o matches no key and throws.
			string j = a.ToUpper();
			RON<string, string> l = OxI.GetTypeMap();
			string toRet;
			bool flag = !l.ContainsKey(j);
			if (!flag)
			{
				toRet = OxI.GetTypeMap().t(j);
			}
			else
			{
				throw OwU.RN("QueryException", "The value [{0}] is not valid as a data type.", new object[]
				{
					 j
				});
			}
			return toRet;
		}

		/// <summary>
		/// Creates a copy of OxI and returns the new instance.
		/// </summary>
		public object yI()
		{
			// This is a field-by-field copy, so a new field must be added here or the copy keeps
			// its default.
			OxI oExprType = new OxI();
			oExprType.f = this.f;
			oExprType.V = this.V;
			oExprType.biy = this.biy;
			oExprType.o = this.o;
			oExprType.T = this.T;
			oExprType.r = this.r;
			oExprType.t = this.t;
			oExprType.A = this.A;
			oExprType.s = this.s;
			oExprType.i = this.i;
			object ret = oExprType;
			return ret;
		}

		public string f = "";

		public string V = "";

		public string biy = null;

		/// <summary>
		/// The raw type name, which B() maps to a target type name.
		/// </summary>
		public string o = "";

		public string T = "";

		public bool r = true;

		public bool t = false;

		public bool A = false;

		public string s = "";

		public string i = null;

		/// <summary>
		/// SQL type names and the matching target type names.
		/// </summary>
		private static RON<string, string> typeMap = new RON<string, string>();
	}
}
