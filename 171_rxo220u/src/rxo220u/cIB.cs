/*
 * Extends JAR. All three methods take a cOY first, and yZ also takes an Af.
 */
namespace rxo220u
{
    internal interface cIB : JAR
    {
        void kW(cOY input);
        void yZ(cOY input1, Af input2);
        void kD(cOY input);

    }
}
