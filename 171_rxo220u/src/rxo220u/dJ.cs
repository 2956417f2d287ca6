/*
 * sg takes a string, and sv takes nothing.
 */
namespace rxo220u
{
    internal interface dJ
    {
        void sg(string input);
        void sv();

    }
}
