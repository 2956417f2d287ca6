/*
 * cdB list whose y takes another cXY and a cVZ and returns an int; f returns a cXY.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cXY : cdB, IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable
    {
        int y(cXY input1, cVZ input2);
        cXY f();
        void H(cXY input);

    }
}
