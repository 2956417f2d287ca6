/*
 * Extends cQY with eighteen members. rk is overloaded to map a bool to a bool or a JQl of cdB to
 * the same type, and ru takes another cQJ.
 */
namespace rxo220u
{
    internal interface cQJ : cQY
    {
        void sP(int input1, int input2, int input3, int input4);
        clZ kk();
        int kM();
        void Dk(cdu input1, int input2, JOl[] input3);
        void rv(bool input);
        void ru(cQJ input);
        bool rk(bool input2);
        JQl<cdB> rk(JQl<cdB> input2);
        JQl<cdB> kJ();
        int kF();
        JOl[] kc();
        bool rM(bool input);
        bool kB();
        bool kt();
        void rJ(GA input);
        /// <summary>
        /// rF and rM, like rk, return the same type they take: a cdB and a bool.
        /// </summary>
        cdB rF(cdB input);
        bool rc(JQl<JXl> input);
        string kP();

    }
}
