/*
 * Hs returns a JGX array, while WN and Is return objects.
 */
namespace rxo220u
{
    internal interface Xu
    {
        JGX[] Hs();
        object WN(string input1, int input2);
        object Is(int input);

    }
}
