/*
 * cdB-based list of cpG. Its GetHashCode declaration is already satisfied by the public method
 * every object inherits.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cVu : cdB, IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable
    {
        void Mo();
        cdB Mr();
        void vk(cdB obj);
        int GetHashCode();
        int oc();
    }
}
