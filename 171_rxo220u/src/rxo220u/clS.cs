/*
 * Extends cdc and its bases with seventeen members. ks/rD pair a JMk and rI/ky an int, and HM
 * takes an int plus a nested cnV.Yq.YG, the type ke returns.
 */
namespace rxo220u
{
    internal interface clS : cdc, cdY, cpZ, cpG
    {
        JMk ks();
        void rD(JMk input);
        string kW();
        JhV kD();
        JhV kI();
        bool kH();
        void rI(int input);
        int ky();
        void Hk(int input1, JOl input2);
        void rH(cdY input);
        /// <summary>
        /// ry takes another clS and ka returns one, so instances refer to each other.
        /// </summary>
        void ry(clS input);
        void ra(bool input);
        clS ka();
        clS HM(int input1, cnV.Yq.YG input2);
        int kN();
        cnV.Yq.YG ke();
        ckS rN(ckS input);

    }
}
