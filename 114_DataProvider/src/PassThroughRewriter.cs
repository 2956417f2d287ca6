/*
 * Declares an empty internal class with no members or behavior.
 */
using System.Runtime;
using System.Security.Permissions;
using System.Data.Common;
using System.Transactions;
using System.Data.SqlClient;

namespace DataProvider
{
    internal class PassThroughRewriter
    {
    }
}
