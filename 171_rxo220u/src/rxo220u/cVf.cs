/*
 * List of cpG that is also a cdB, adding Ma, MN and Me, which returns a cdf.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cVf : cdB, IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable
    {
        bool Ma();
        void MN();
        cdf Me();
    }
}
