/*
 * Implemented by sWC, sWM and sWb; Ep does each one's work on an lbI context.
 */
using sybeLio;
using System.Runtime;
using System.Data.Common;

namespace sybeLio
{
internal interface JK
{
    string jk();

    void Ep(lbI context);
}
}
