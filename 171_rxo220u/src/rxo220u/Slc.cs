/*
 * Combines cl and cd and adds n, which takes two strings.
 */
namespace rxo220u
{
    internal interface Slc : cl, cd
    {
        void n(string input1, string input2);

    }
}
