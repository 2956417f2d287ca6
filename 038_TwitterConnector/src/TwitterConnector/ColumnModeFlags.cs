////////////
// ColumnModeFlags //
//////
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    ////////////
    // ColumnModeFlags //
    //////
    sealed internal class ColumnModeFlags
    {
        //////////////
        // Fields //
        ///////////
private static Dictionary2<string, int> modeValues;
/// <summary>
/// Reverse of modeValues, mapping each bit value to its upper-case name.
/// </summary>
private static Dictionary2<int, string> modeNames;
/// <summary>
/// Shared default with every group set to null: READASNULL, UPDATETONULL and INSERTASNULL, 65536 +
/// 256 + 1 = 65793.
/// </summary>
public static ColumnModeFlags NullMode;
/// <summary>
/// Shared default with every group set to empty: 131072 + 512 + 2 = 131586.
/// </summary>
public static ColumnModeFlags EmptyMode;
/// <summary>
/// Three one-byte groups: read modes in bits 16 to 23, update modes in bits 8 to 15 and insert
/// modes in bits 0 to 7.
/// </summary>
internal int Bits;

        /////////////
        // Methods //
        ///////////
public static ColumnModeFlags ParseEmpty(string a)
        {
            ColumnModeFlags b;

            // Null or empty text returns the shared EmptyMode instance itself, not a new one.
            if (a == null || a.Length <= 0)
            {
                b = ColumnModeFlags.EmptyMode;
            }
            else
            {
                // Defaults are listed in read, update, insert order, the order in which Create
                // reads b[0], b[1] and b[2].
                b = ColumnModeFlags.Create(a, new int[]
                   {
                   ColumnModeFlags.modeValues.Y("READASEMPTY"),
	               ColumnModeFlags.modeValues.Y("UPDATETOEMPTY"),
	               ColumnModeFlags.modeValues.Y("INSERTASEMPTY")
	               });
            }
            return b;
        }
        
public static ColumnModeFlags ParseNull(string a)
        {
            ColumnModeFlags b;

            if (a == null || a.Length <= 0)
            {
                b = ColumnModeFlags.NullMode;
            }
            else
            {
                b = ColumnModeFlags.Create(a, new int[]
                   {
                   ColumnModeFlags.modeValues.Y("READASNULL"),
	               ColumnModeFlags.modeValues.Y("UPDATETONULL"),
	               ColumnModeFlags.modeValues.Y("INSERTASNULL")
	               });
            }
            return b;
        }
        
/// <summary>
/// Each group left empty takes its default, and each group with more than one mode throws. Example:
/// "ReadAsNull,IgnoreInInsert" with ParseEmpty defaults gives read 1, update 0 (so 512 is added)
/// and insert 4, a total of 65536 + 512 + 4 = 66052. "ReadAsNull,ReadAsEmpty" gives read bits 3 and
/// throws.
/// </summary>
private static ColumnModeFlags Create(string a, int[] b)
        {
            ColumnModeFlags e = new ColumnModeFlags(0);
            e.ParseModes(a);
            int g = e.ReadBits();


            if (g == 0)
            {
                e.Bits |= b[0];
            }
            else
            {
                if (ColumnModeFlags.CountBits(g) > 1)
                {
                    throw ExceptionFactory.i("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
                }
            }
            int n = e.UpdateBits();
            if (n == 0)
            {
                e.Bits |= b[1];
            }
            else
            {
                if (ColumnModeFlags.CountBits(n) > 1)
                {
                    throw ExceptionFactory.i("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
                }
            }
            int o = e.InsertBits();
            if (o == 0)
            {
                e.Bits |= b[2];
            }
            else
            {
                if (ColumnModeFlags.CountBits(o) > 1)
                {
                    throw ExceptionFactory.i("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
                }
            }
            
            ColumnModeFlags r = e;
            return r;
        }
        
/// <summary>
/// Each a &amp;= a - 1 clears the lowest set bit, so the loop runs once per set bit: 3 goes to 2
/// and then 0, for a count of 2.
/// </summary>
private static int CountBits(int a)
        {
            int b = 0;

            while (a != 0)
            {
                b++;
                a &= a - 1;
            }
            int e;
            e = b;
            return e;
        }
        
/// <summary>
/// Each piece from StringUtil.p is ORed in by AddMode, so naming the same mode twice sets one bit
/// and passes the single-value check.
/// </summary>
public void ParseModes(string a)
        {
            string[] b = StringUtil.p(a, true, ',');
            string e;
            foreach (string g in b)
            {
                e = g;
                this.AddMode(e);
            }
        }
        
private void AddMode(string a)
        {
            // Matching is case-insensitive through ToUpper; an unknown name throws with the text
            // as given.
            string b = a.ToUpper();
            if (!ColumnModeFlags.modeValues.ContainsKey(b))
            {
                throw ExceptionFactory.i("ConnectionException", "Unknown mode encountered: [{0}]", new object[]
				{
					a
				});
            }
            this.Bits |= ColumnModeFlags.modeValues.Y(b);
        }
        
private int ReadBits()
        {
            // READASNULL 65536 shifts to 1 and READASEMPTY 131072 shifts to 2, so this is 0 when
            // no read mode is set.
            int a = this.Bits >> 16 & 255;

            return a;
        }
        
private int UpdateBits()
        {
            // Update modes 256, 512 and 1024 shift to 1, 2 and 4.
            int a = this.Bits >> 8 & 255;
            return a;
        }
        
private int InsertBits()
        {
            // Insert modes 1, 2 and 4 sit unshifted in the low byte.
            int a = this.Bits & 255;

            return a;
        }
        
        //////////////////
        // Constructors //
        ////////////////
static ColumnModeFlags()
        {
            // Both dictionaries exist before they are filled. NullMode and EmptyMode are built
            // from literal totals, not from these tables.
            ColumnModeFlags.modeValues = new Dictionary2<string, int>();
            ColumnModeFlags.modeNames = new Dictionary2<int, string>();
            ColumnModeFlags.NullMode = new ColumnModeFlags(65793);
            ColumnModeFlags.EmptyMode = new ColumnModeFlags(131586);
            ColumnModeFlags.modeValues.j("READASNULL", 65536);
            ColumnModeFlags.modeValues.j("READASEMPTY", 131072);
            ColumnModeFlags.modeValues.j("UPDATETONULL", 256);
            ColumnModeFlags.modeValues.j("UPDATETOEMPTY", 512);
            ColumnModeFlags.modeValues.j("IGNOREINUPDATE", 1024);
            ColumnModeFlags.modeValues.j("INSERTASNULL", 1);
            ColumnModeFlags.modeValues.j("INSERTASEMPTY", 2);
            ColumnModeFlags.modeValues.j("IGNOREININSERT", 4);
            ColumnModeFlags.modeNames.j(65536, "READASNULL");
            ColumnModeFlags.modeNames.j(131072, "READASEMPTY");
            ColumnModeFlags.modeNames.j(256, "UPDATETONULL");
            ColumnModeFlags.modeNames.j(512, "UPDATETOEMPTY");
            ColumnModeFlags.modeNames.j(1024, "IGNOREINUPDATE");
            ColumnModeFlags.modeNames.j(1, "INSERTASNULL");
            ColumnModeFlags.modeNames.j(2, "INSERTASEMPTY");
            ColumnModeFlags.modeNames.j(4, "IGNOREININSERT");
        }
private ColumnModeFlags(int a)
        {
            Bits = a;

        }

    }
}
