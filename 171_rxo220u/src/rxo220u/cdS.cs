/*
 * Combines cdc, cdY, cpZ and cpG. DN takes a cdB, an int and a bool, and uy returns a cdB.
 */
namespace rxo220u
{
    internal interface cdS : cdc, cdY, cpZ, cpG
    {
        void DN(cdB input1, int input2, bool input3);
        bool uI();
        bool uH();
        cdB uy();

    }
}
