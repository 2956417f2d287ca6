/*
 * Holds two integer flag values, element flags and value flags, set once by the constructor and
 * kept private.
 */
namespace ConnectionProperties
{
    // Element Rule Class
    internal sealed class ElementRule
    {
        internal ElementRule(int elementFlags, int valueFlags)
        {
            this.elementFlags = elementFlags;
            this.valueFlags = valueFlags;
        }
        
        private int elementFlags = 0;
        private int valueFlags = 0;
    }
}
