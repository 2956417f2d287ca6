/*
 * Adapts FunctionTranslator to mE by forwarding @if and Yj to one FunctionTranslator created with
 * each proxy instance.
 */
using evdefen.tds;
using evdefen.tdsutil;

namespace cx160D
{
    class FunctionTranslatorProxy : mE
    {
        private FunctionTranslator translator = new FunctionTranslator();

        public override FoG<string> @if()
        {
            FoG<string> names = translator.@if();
            return names;
        }

        public override string Yj (string a, Tc b)
        {
            string c = translator.Yj (a, b);
            return c;
        }
    }
}
