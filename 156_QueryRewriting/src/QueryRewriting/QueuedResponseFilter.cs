/*
 * Allows only names ending in ".queued", compared case-sensitively. The FileHandle argument plays
 * no part.
 */
using System;



namespace QueryRewriting{
internal sealed class QueuedResponseFilter : IAccessChecker{
#region CanAccess
    public bool CanAccess(FileHandle ve, String s)
    {
        bool bToReturn = s.EndsWith(".queued", StringComparison.Ordinal);
        return bToReturn;
    } //CanAccess
#endregion
}
}
