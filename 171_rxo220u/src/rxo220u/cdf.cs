/*
 * Extends cdh with vt, a bool, and oF, which returns another cdf for a bool.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cdf : cdh, IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable, cpG
    {
        bool vt();
        cdf oF(bool input);

    }
}
