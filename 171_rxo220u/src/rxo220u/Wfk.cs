/*
 * Members come in type-matched pairs: a void method taking a value and a parameterless one
 * returning that type. These are Qs/gI for string, QW/gH, QD/gy and QI/ga for int, QH/gN for bool,
 * and Qy/gr for WkR; ge and go are unpaired bools.
 */
namespace rxo220u
{
    internal interface Wfk
    {
        void Qs(string input);
        string gI();
        void QW(int input);
        int gH();
        void QD(int input);
        int gy();
        void QI(int input);
        int ga();
        void QH(bool input);
        bool gN();
        bool ge();
        bool go();
        void Qy(WkR input);
        WkR gr();

    }
}
