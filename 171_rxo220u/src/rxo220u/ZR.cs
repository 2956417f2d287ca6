/*
 * Public interface whose Wt takes two objects and a JXY and returns a bool.
 */
namespace rxo220u
{
    public interface ZR
    {
        bool Wt(object input1, object input2, JXY input3);
    }
}
