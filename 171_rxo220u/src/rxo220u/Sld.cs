/*
 * Single void method taking an SlV and an Sll.
 */
namespace rxo220u
{
    internal interface Sld
    {
        void I(SlV input1, Sll input2);

    }
}
