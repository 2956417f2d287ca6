/*
 * Passes property names and their translation straight through to a private SapQueryTranslator
 * instance, adding no logic of its own.
 */
namespace SapConnector {
internal class SapQueryDelegate: TranslatorBase 
{

    public override ItemList3<string> GetNames() {
        ItemList3<string> set = translator.GetNames();
        return set;
    }
    public override string Translate(string propertyName, QueryContext proxyQuery) {
        string propertyValue = translator.Translate(propertyName, proxyQuery);
        return propertyValue;
    }
    private SapQueryTranslator translator = new SapQueryTranslator();
}
}
