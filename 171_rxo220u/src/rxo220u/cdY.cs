/*
 * Extends cpZ with twenty-eight members. These include eight parameterless bools from vu to vt,
 * int pairs vg/eX and vX/eZ, and members taking or returning cdB, cpG and cdY.
 */
namespace rxo220u
{
    internal interface cdY : cpZ
    {
        string vo();
        cdY vr();
        void IZ(cdc input1, cdc input2);
        JQl<cdc> vv();
        bool vu();
        bool vk();
        bool vM();
        bool vJ();
        bool vF();
        bool vc();
        bool vB();
        bool vt();
        void eg(cVe input);
        string vP();
        string vQ();
        int vg();
        void eX(int input);
        int vX();
        void eZ(int input);
        JOl HL(int input1, int input2);
        void oL(cdu input);
        /// <summary>
        /// os and oW share one signature, each taking a cdB and returning a cpG.
        /// </summary>
        cpG os(cdB input);
        cpG oW(cdB input);
        cdY[] vZ();
        /// <summary>
        /// Hs takes another cdY and a cdu; vr and vZ return one cdY and an array of them.
        /// </summary>
        bool Hs(cdY input1, cdu input2);
        void oD(cpG input);
        cpG uL();
        void us();

    }
}
