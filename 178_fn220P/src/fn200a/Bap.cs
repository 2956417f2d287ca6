/*
 * Declares a method that returns a Bag for an int and a void method that also takes an int.
 */
namespace fn200a
{
    internal interface Bap
    {
        Bag x(int p0);
        void d(int p0);
    }
}
