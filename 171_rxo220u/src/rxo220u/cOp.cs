/*
 * Enumerable sequence of cOA, usable with foreach, plus fifteen members. FM/MF, FJ/Mc and FF/MB
 * each pair an int-returning member with an int-taking one.
 */
namespace rxo220u
{
    using System.Collections;
    using System.Collections.Generic;

    internal interface cOp : IEnumerable<cOA>, IEnumerable
    {
        bool Fe();
        bool Mk(int input);
        cOA Fo();
        cOA Fr();
        /// <summary>
        /// MM takes a cef and MJ an Af; these are the only members taking non-primitive arguments.
        /// </summary>
        void MM(cef input);
        void Fv();
        void MJ(Af input);
        cOA Fu();
        bool Fk();
        int FM();
        void MF(int input);
        int FJ();
        void Mc(int input);
        int FF();
        void MB(int input);
    }
}
