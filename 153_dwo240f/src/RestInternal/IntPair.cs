/*
 * Groups two integers as public mutable fields, with no methods or validation.
 */
using System.Transactions;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;

namespace RestInternal {
internal sealed class IntPair {
public int First;
public int Second;
}
}
