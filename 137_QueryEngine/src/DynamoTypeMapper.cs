using System;

namespace QueryEngine {
	 /// <summary>
	 /// Converts between attribute type names, internal type codes and SQL type names.
	 /// </summary>
	 class DynamoTypeMapper {

		public static int GetDynamoTypeCode(String typeName) {
			int code = -1;

			// Names are matched case-sensitively; an unknown name gives -1.
			if (typeName.Equals("SS"))
				code = 1;
			else if (typeName.Equals("S"))
				code = 2;
			else if (typeName.Equals("NS"))
				code = 3;
			else if (typeName.Equals("N"))
				code = 8;
			else if (typeName.Equals("BS"))
				code = 4;
			else if (typeName.Equals("B"))
				code = 5;
			else if (typeName.Equals("BOOL"))
				code = 7;
			else if (typeName.Equals("L"))
				code = 0;
			else if (typeName.Equals("M"))
				code = 6;
			else if (typeName.Equals("NULL"))
				code = 9;

			return code;
		}

		public static String GetDynamoTypeName(int code) {
			String typeName = "UNKNOWN";
			
			if (code == 1)
				typeName = "SS";
			else if (code == 2)
				typeName = "S";
			else if (code == 3)
				typeName = "NS";
			else if (code == 8)
				typeName = "N";
			else if (code == 4)
				typeName = "BS";
			else if (code == 5)
				typeName = "B";
			else if (code == 7)
				typeName = "BOOL";
			else if (code == 0)
				typeName = "L";
			else if (code == 6)
				typeName = "M";
			else if (code == 9)
				typeName = "NULL";

			return typeName;
		}

		public static String GetSqlTypeName(String typeName) {
			return GetSqlTypeFromCode(GetDynamoTypeCode(typeName));
		}

		public static String GetSqlTypeFromCode(int code) {
			// Everything except boolean and number maps to string, including sets, lists, maps and
			// binary.
			String sqlType = "string";

			if (code == 7)
				sqlType = "boolean";
			else if (code == 8)
				sqlType = "decimal";

			return sqlType;
		}

	}
}
