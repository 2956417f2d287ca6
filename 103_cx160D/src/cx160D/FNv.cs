/*
 * Delegates both overrides to a private FNm instance, returning its results unchanged.
 */
using cx160D;
namespace cx160D
{
    class FNv : mE
    {
        public override FoG<string> @if()
        {
            FoG<string> values = inner.@if();
            return values;
        }
        public override string Yj(string name, Tc type)
        {
            string result = inner.Yj(name, type);
            return result;
        }
        private FNm inner = new FNm();
    }
}
