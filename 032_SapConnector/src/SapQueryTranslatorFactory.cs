namespace SapConnector {
/// <summary>
/// Supplies the translator that maps query properties for SAP connections.
/// </summary>
internal sealed class SapQueryTranslatorFactory: TranslatorFactoryBase 
{
    /// <summary>
    /// Every call returns a new delegate, each holding its own translator.
    /// </summary>
    public override TranslatorBase CreateTranslator() {
        TranslatorBase proxy_qf = new SapQueryDelegate();
        return proxy_qf;
    }
}
}
