/*
 * Defines a sealed subclass that adds no behaviour to its base type.
 */
namespace dds220R
{
    internal sealed class RGl : RGG
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public RGl(string name, RBm source)
          : base(name, source)
        {
        }
    }

}
