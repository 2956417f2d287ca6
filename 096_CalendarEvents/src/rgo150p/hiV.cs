/*
 * Subclasses hiW, adding only constructors that forward to hiW's constructors; the parameterless
 * one passes 0.
 */
namespace rgo150p
{
    internal class hiV : hiW
    {
        #region constructor, destructor and disposer
        public hiV() : base(0) { }


        public hiV(int a, string b) : base(a, b) { }
		public hiV(string a) : base(a) { }
        #endregion
    }
}
