////////////
// EmptyCacheHelper //
//////
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    ////////////
    // EmptyCacheHelper //
    //////
    internal class EmptyCacheHelper
    {
    }
}
