/*
 * vZ and uL take a cdB, Jy returns one, JN returns an int and Ja takes nothing.
 */
namespace rxo220u
{
    internal interface chu
    {
        void vZ(cdB input);
        void uL(cdB input);
        cdB Jy();
        int JN();
        void Ja();

    }
}
