/*
 * Maps numeric type codes to SQL type names and type descriptors. O gives a fixed name per code, D
 * sizes the name from the parameter's value, and L derives decimal precision and scale from text.
 * x builds the matching RHU descriptor. Codes not listed fall back to a text type.
 */
using System;

namespace ruo240C
{
	internal sealed class Kxm
	{
		public static string O(int type)
		{
			switch (type)
			{
				case 3:
					return "BIT";
				case 11:
					return "INT";
				case 12:
					return "BIGINT";
				case 10:
					return "SMALLINT";
				case 14:
					return "TINYINT";
				case 7:
					// O gives decimals a fixed precision of 38 and scale of 6, the same figures x
					// passes to RHU.p.
					return "DECIMAL(38, 6)";
				case 8:
				case 15:
					return "FLOAT";
				case 5:
					return "DATE";
				case 17:
					return "DATETIME";
				case 6:
					return "DATETIME2";
				case 1:
					return "VARBINARY(max)";
				case 16:
				default:
					// Code 16 and every unlisted code share this branch.
					return "NVARCHAR(max)";
			}
		}

		public static string D(int type, GKN parameter)
		{
			switch (type)
			{
				case 16:
				{
					// A null or empty text gives a length of 1, and a text over 4000 characters gives
					// max.
					int length = parameter.A() == null ? 0 : parameter.A().Length;
					return length > 4000 ? "NVARCHAR(max)" : "NVARCHAR(" + Math.Max(length, 1) + ")";
				}
				case 3:
					return "BIT";
				case 11:
					return "INT";
				case 12:
					return "BIGINT";
				case 10:
					return "SMALLINT";
				case 14:
					return "TINYINT";
				case 7:
				{
					// The precision and scale come from the value's text via L. For example,
					// "12.5" gives DECIMAL(3,1).
					int[] precision = L(parameter.A());
					return "DECIMAL(" + precision[0] + "," + precision[1] + ")";
				}
				case 8:
				case 15:
					return "FLOAT";
				case 5:
					return "DATE";
				case 6:
					return "DATETIME2";
				case 17:
					return "DATETIME";
				case 1:
					// The length is the byte count of the value's H, read as KGl.
					return "VARBINARY(" + ((KGl)parameter.t()).H.Length + ")";
				case 9:
					return "UNIQUEIDENTIFIER";
				case 22:
					// A null text gives CHAR(0).
					return "CHAR(" + (parameter.A() == null ? 0 : parameter.A().Length) + ")";
				default:
					// Unlisted codes get a fixed 4000-character text type here, unlike the max
					// length in O.
					return "NVARCHAR(4000)";
			}
		}

		public static int[] L(string value)
		{
			int precision = 0;
			int scale = 0;
			if (value != null)
			{
				// A point at index 0 gives (0, 0), and no point gives the text length with scale 0.
				// For example, "123.45" gives precision 5 and scale 2, and a leading sign counts as a
				// digit.
				int point = value.IndexOf(".");
				if (point > 0)
				{
					precision = value.Length - 1;
					scale = value.Length - point - 1;
				}
				else if (point < 0)
				{
					precision = value.Length;
				}
			}
			return new int[] { precision, scale };
		}

		public static RHU x(int type)
		{
			switch (type)
			{
				case 3:
					return RHU.G(false);
				case 11:
					return RHU.S((short)4);
				case 14:
					return RHU.S((short)1);
				case 12:
					return RHU.S((short)8);
				case 10:
					return RHU.S((short)2);
				case 7:
					return RHU.p((byte)38, (byte)6);
				case 15:
					// Code 15 passes 24 and code 8 passes 53 to RHU.b, while O and D name both
					// FLOAT.
					return RHU.b(24);
				case 8:
					return RHU.b(53);
				case 5:
					return RHU.x();
				case 17:
					return RHU.A(8);
				case 6:
					return RHU.k(7);
				case 1:
					return RHU.I((short)8000);
				case 9:
					return RHU.q(false);
				case 22:
					// Code 22 gets a 4000 length with no collation, while D sizes CHAR from the
					// value's text length.
					return RHU.I((short)4000, (KzR)null);
				case 16:
				default:
					return RHU.p((KzR)null);
			}
		}
	}
}
