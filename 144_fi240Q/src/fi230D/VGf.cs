/*
 * Maps column types to integer type codes and display names, starting from either a Vfo value or a
 * type name string. a and Q give the same code for the same type, and each name from S fed back
 * into Q yields that code too. For example, BYTE gives TINYINT, and tinyint gives 2, just as
 * a(BYTE) does. Any type or name not listed falls back to 16 and VARCHAR.
 */
namespace fi230D
{
	using System;

	internal class VGf
	{
		public static int a(Vfo type)
		{
            switch (type)
			{
				case fi230D.Vfo.STRING:
				case fi230D.Vfo.VARCHAR:
				case fi230D.Vfo.CHAR:
				return 16;
				case fi230D.Vfo.BOOLEAN:
				return 3;
				case fi230D.Vfo.BYTE:
				return 2;
				case fi230D.Vfo.SHORT:
				return 10;
				case fi230D.Vfo.INT:
				return 11;
				case fi230D.Vfo.LONG:
				return 12;
				case fi230D.Vfo.FLOAT:
				return 15;
				case fi230D.Vfo.DOUBLE:
				return 8;
				case fi230D.Vfo.TIMESTAMP:
				return 6;
				case fi230D.Vfo.BINARY:
				return 1;
				case fi230D.Vfo.DECIMAL:
				return 7;
				case fi230D.Vfo.DATE:
				return 5;
				// The composite kinds have no code of their own and are treated as strings.
				case fi230D.Vfo.UNION:
				case fi230D.Vfo.MAP:
				case fi230D.Vfo.AND:
				return 16;
				default:
				return 16;
			}
		}

		public static int Q(string typeName)
		{
			// Lowercasing first lets BIGINT and bigint match alike; a null name throws here. A
			// name with parameters, such as decimal(10,2), matches nothing and gets 16.
			string lowered = typeName.ToLower();
			if (lowered.CompareTo("boolean") == 0)
			{
				return 3;
			}
			else if (lowered.CompareTo("tinyint") == 0)
			{
				return 2;
			}
			else if (lowered.CompareTo("smallint") == 0)
			{
				return 10;
			}
			else if (lowered.CompareTo("int") == 0)
			{
				return 11;
			}
			else if (lowered.CompareTo("bigint") == 0)
			{
				return 12;
			}
			else if (lowered.CompareTo("float") == 0)
			{
				return 15;
			}
			else if (lowered.CompareTo("double") == 0)
			{
				return 8;
			}
			else if (lowered.CompareTo("string") == 0)
			{
				return 16;
			}
			else if (lowered.CompareTo("timestamp") == 0)
			{
				return 6;
			}
			else if (lowered.CompareTo("binary") == 0)
			{
				return 1;
			}
			else if (lowered.CompareTo("decimal") == 0)
			{
				return 7;
			}
			else if (lowered.CompareTo("date") == 0)
			{
				return 5;
			}
			else if (lowered.CompareTo("char") == 0)
			{
				return 16;
			}
			else
			{
				return 16;
			}
		}

		public static string S(Vfo type)
		{
            switch (type)
			{
				case fi230D.Vfo.STRING:
				return "STRING";
				case fi230D.Vfo.VARCHAR:
				return "VARCHAR";
				case fi230D.Vfo.CHAR:
				return "CHAR";
				case fi230D.Vfo.BOOLEAN:
				return "BOOLEAN";
				case fi230D.Vfo.BYTE:
				return "TINYINT";
				case fi230D.Vfo.SHORT:
				return "SMALLINT";
				case fi230D.Vfo.INT:
				return "INT";
				case fi230D.Vfo.LONG:
				return "BIGINT";
				case fi230D.Vfo.FLOAT:
				return "FLOAT";
				case fi230D.Vfo.DOUBLE:
				return "DOUBLE";
				case fi230D.Vfo.TIMESTAMP:
				return "TIMESTAMP";
				case fi230D.Vfo.BINARY:
				return "BINARY";
				case fi230D.Vfo.DECIMAL:
				return "DECIMAL";
				case fi230D.Vfo.DATE:
				return "DATE";
				// Composite kinds are named VARCHAR, in line with the code 16 that a gives them.
				case fi230D.Vfo.UNION:
				case fi230D.Vfo.MAP:
				case fi230D.Vfo.AND:
				return "VARCHAR";
				default:
				return "VARCHAR";
			}
		}
	}
}
