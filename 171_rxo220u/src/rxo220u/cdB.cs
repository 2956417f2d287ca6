/*
 * List of cpG with eleven extra members. Nu returns a cpG for an int, oo and or take a cpG, ur
 * returns another cdB, and ov takes one.
 */
namespace rxo220u
{
    using System.Collections.Generic;

    internal interface cdB : IList<cpG>, ICollection<cpG>, IEnumerable<cpG>, System.Collections.IEnumerable
    {
        int uN();
        int ue();
        int uo();
        cpG Nu(int input1);
        void oo(cpG input);
        /// <summary>
        /// The @ prefix lets the C# keyword or serve as a member name.
        /// </summary>
        void @or(cpG input);
        cdB ur();
        int uv();
        void ov(cdB input1);
        int uu();
        void ou(int input);
    }
}
