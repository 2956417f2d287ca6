/*
 * Defines the intermediate node tree that THT builds from schema text and Toc converts. Toq is the
 * common base reporting a THN kind and a display string. Tom holds labeled THr items, and ToZ
 * carries a primitive's raw text with a kind assigned after creation. Containers report
 * placeholder text from CP, so only ToZ values carry real text.
 */
namespace dbo200c
{
    internal abstract class Toq
    {

        public abstract THN CG();

        public abstract string CP();

    }

    internal class Tom : Toq
    {
        public int F()
        {
            var result = o.UK();
            return result;
        }

        public void I(THr node)
        {
            // Each finished child goes in at position 0, and THT.Q supplies children from the top
            // of its stack.
            o.v(0, node);
        }

        public Toq H(string label)
        {
            // Returns the value of the first item whose label matches exactly, or null when none
            // does. Callers treat that null as an absent optional key.
            for (int i = 0; i < o.UK(); i++)
            {
                var node = o.th(i);
                if (node.g.Equals(label))
                {
                    var result = node.G;
                    return result;
                }
            }
            return null;
        }

        public override THN CG()
        {
            var result = THN.Object;
            return result;
        }

        public override string CP()
        {
            var result = "{...}";
            return result;
        }

        protected internal Nkw<THr> o = new Nkw<THr>();

    }

    /// <summary>
    /// A primitive item from the schema definition.
    /// </summary>
    internal sealed class ToZ : Toq
    {

        private THN _type;

        private readonly string _default;

        /// <summary>
        /// The text arrives before the kind is known, so CG is meaningful only after r has set it.
        /// </summary>
        public ToZ(string defaultStr)
        {
            _default = defaultStr;
        }

        public void r(THN type)
        {
            _type = type;
        }

        public override string CP()
        {
            var result = _default;
            return result;
        }

        public override THN CG()
        {
            var result = _type;
            return result;
        }
    }
}
