/*
 * Holds one mutable boolean, false until a caller sets IsSet.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class BoolFlag
    {
        public bool IsSet = false;
    }
}
