/*
 * Subclass of HRL that adds no members; its three constructors pass their arguments unchanged to
 * HRL's constructors.
 */
namespace soltabex
{
    class HRT : HRL
    {
        /// <summary>
        /// The parameterless form calls HRL's single-int constructor with zero.
        /// </summary>
        public HRT() : base(0) { }
        public HRT(int c,string d) : base(c,d) { }
        public HRT(string c) : base(c) { }
    }
}
