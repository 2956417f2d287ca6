/*
 * List of cpG that is itself a cpG. uN, Nu and oo repeat cdB's signatures, and Ha takes another
 * cdh and a cVZ.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cdh : IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable, cpG
    {
        int uN();
        cpG Nu(int input1);
        void oo(cpG input);
        int Ha(cdh input1, cVZ input2);
    }
}
