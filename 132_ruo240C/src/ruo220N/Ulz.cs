/*
 * Maps parameter type codes to server type text and to UOg descriptors. The one-argument B gives
 * fixed names. The two-argument B sizes text, decimal, binary and fixed-length types from the
 * actual value, and U gives the matching descriptor. Unknown codes fall back to NVARCHAR(4000) in
 * both B forms and to UOg.t(4000, null) in U.
 */
using System;

namespace ruo220N {
    internal sealed class Ulz {

        /// <summary>
        /// Codes 9 and 22 have no case here, so they fall to NVARCHAR(4000), whereas the
        /// two-argument form gives UNIQUEIDENTIFIER and CHAR(n).
        /// </summary>
        public static string B(int type) {
            string result;
            switch (type) {
                case 16:
                    result = "NVARCHAR(4000)";
                    break;
                case 3:
                    result = "BIT";
                    break;
                case 11:
                    result = "INT";
                    break;
                case 12:
                    result = "BIGINT";
                    break;
                case 10:
                    result = "SMALLINT";
                    break;
                case 2:
                    result = "TINYINT";
                    break;
                case 7:
                    result = "DECIMAL(38, 6)";
                    break;
                // Codes 8 and 15 share FLOAT here, but U keeps them apart: R(53) for 8 and R(24)
                // for 15.
                case 8:
                case 15:
                    result = "FLOAT";
                    break;
                case 5:
                    result = "DATE";
                    break;
                case 17:
                    result = "DATETIME";
                    break;
                case 6:
                    result = "DATETIME2";
                    break;
                case 1:
                    result = "VARBINARY(8000)";
                    break;
                default:
                    result = "NVARCHAR(4000)";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sizes come from the actual value, so a 5-character string gives NVARCHAR(5), an empty
        /// or null one gives NVARCHAR(1) and one over 4000 characters gives NVARCHAR(max).
        /// </summary>
        public static string B(int type, RbX c) {
            string result;
            switch (type) {
                case 16:
                    int length = (c.C() == null) ? 0 : c.C().Length;
                    result = length > 4000 ? "NVARCHAR(max)" : "NVARCHAR(" + Math.Max(length, 1) + ")";
                    break;
                case 3:
                    result = "BIT";
                    break;
                case 11:
                    result = "INT";
                    break;
                case 12:
                    result = "BIGINT";
                    break;
                case 10:
                    result = "SMALLINT";
                    break;
                case 2:
                    result = "TINYINT";
                    break;
                case 7:
                    {
						// The value must be a string here, since it is cast before x reads it.
						// "-1.5" gives DECIMAL(3,1), because the sign counts toward precision.
						string clrTP = (string)c.C();
                        int[] array = Ulz.x(clrTP);
                        result = "DECIMAL(" + array[0] + "," + array[1] + ")";
                        break;
                    }
                case 8:
                case 15:
                    result = "FLOAT";
                    break;
                case 5:
                    result = "DATE";
                    break;
                case 17:
                    result = "DATETIME";
                    break;
                // As in the one-argument form, code 6 gives DATETIME2 here.
                case 6:
                    result = "DATETIME2";
                    break;
                case 1:
                    // The value must be an ngV, and the length of its r sets the size, so 16 bytes
                    // give VARBINARY(16).
                    result = "VARBINARY(" + ((ngV)c.q()).r.Length + ")";
                    break;

                case 9:
                    result = "UNIQUEIDENTIFIER";
                    break;
                case 22:
                    // Unlike NVARCHAR, there is no minimum of 1, so an empty or null value gives
                    // CHAR(0).
                    result = "CHAR(" + ((c.C() == null) ? 0 : c.C().Length) + ")";
                    break;
                default:
                    result = "NVARCHAR(4000)";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gets precision and scale from the decimal text; a dot at the first character gives
        /// {0, 0} and no dot gives the text length with scale 0; "12.345" gives {5, 3}.
        /// </summary>
        public static int[] x(string val) {
            int[] result = new int[2];
			int number = 0;
			
			int decimals = 0;
			// A null value leaves both numbers at 0.
			if(val != null)
			{
				int decimalPosId = val.IndexOf(".");
				if(decimalPosId > 0)
				{
					// A dot after the first character is left out of the precision: "0.25" (dot at
					// 1) gives 4 - 1 = 3 digits and 4 - 1 - 1 = 2 decimals.
					number = val.Length - 1;
					decimals = val.Length - decimalPosId - 1;
				}
				else if(decimalPosId < 0)
				{
					number = val.Length;
				}
			}
			result[0] = number;
			result[1] = decimals;
			int[] result2 = result;
			return result2;
		}
		
        /// <summary>
        /// Integer codes 2, 10, 11 and 12 get UOg.L with 1, 2, 4 and 8, in the same order as
        /// TINYINT, SMALLINT, INT and BIGINT in B. Decimal gets UOg.f(38, 6), matching B's
        /// DECIMAL(38, 6).
        /// </summary>
        public static UOg U(int type) {
            UOg result;
            switch (type) {
                case 16:
                    result = UOg.t(4000, null);
                    break;
                case 3:
                    result = UOg.o(false);
                    break;
                case 11:
                    result = UOg.L(4);
                    break;
                case 2:
                    result = UOg.L(1);
                    break;
                case 12:
                    result = UOg.L(8);
                    break;
                case 10:
                    result = UOg.L(2);
                    break;
                case 7:
                    result = UOg.f(38, 6);
                    break;
                case 15:
                    result = UOg.R(24);
                    break;
                case 8:
                    result = UOg.R(53);
                    break;
                case 5:
                    result = UOg.m(4);
                    break;
                case 17:
                    result = UOg.m(8);
                    break;
                // Code 6 (DATETIME2 in B) gets yv(7), while codes 5 and 17 both use UOg.m, with 4
                // and 8.
                case 6:
                    result = UOg.yv(7);
                    break;
                case 1:
                    result = UOg.K(8000);
                    break;
                case 9:
                    result = UOg.t(false);
                    break;
                case 22:
                    result = UOg.K(4000, null);
                    break;
                default:
                    result = UOg.t(4000, null);
                    break;
            }
            return result;
        }
    }
}
