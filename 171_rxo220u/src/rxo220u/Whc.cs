/*
 * Single void method taking a cOA array; WhS's w accepts this type.
 */
namespace rxo220u
{
    internal interface Whc
    {
        void u(cOA[] input);

    }
}
