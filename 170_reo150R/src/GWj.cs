/*
 * Statement object whose constructor keeps nothing from the given text.
 */
namespace reo150R
{
    internal sealed class GWj : Mz
    {
        public GWj(string text)
        {
        }
    }
}
