////////
// CacheFlags //
//////
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    ////////////
    // CacheFlags //
    //////
    internal class CacheFlags
    {
        /////////////
        // Methods //
        ///////////
public static bool HasBitTwo(int a)
{bool b = (a & 2) > 0;return b;}
/// <summary>
/// Masks the argument with 8, so any other set bits are ignored: 9 (binary 1001) gives true and 7
/// gives false.
/// </summary>
public static bool HasBitEight(int a)
{bool b = (a & 8) > 0;return b;}
/// <summary>
/// Same test with 16: 17 gives true and 15 gives false.
/// </summary>
public static bool HasBitSixteen(int a)
{bool b = (a & 16) > 0;return b;}

    }
}
