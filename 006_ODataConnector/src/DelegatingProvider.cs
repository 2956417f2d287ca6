/*
 * Forwards both overridden ResultBase members to one private ODataQueryTranslator created with the
 * provider: listing names goes to GetSupportedOptions, and resolving a name with its lookup
 * options goes to BuildOption.
 */
namespace ODataConnector
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class DelegatingProvider : ResultBase
    {
        private ODataQueryTranslator translator = new ODataQueryTranslator();

        public override NameList<string> ListNames()
        {
            NameList<string> a = translator.GetSupportedOptions();
            return a;
        }

        public override string Resolve(string a, LookupOptions c)
        {
            string e = translator.BuildOption(a, c);
            return e;
        }
    }
}
