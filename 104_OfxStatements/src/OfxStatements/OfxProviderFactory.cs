/*
 * Returns a new OfxQueryTranslator on every CreateTranslator call.
 */
namespace OfxStatements {
internal sealed class OfxProviderFactory : TranslatorFactory {
  public override QueryTranslatorBase CreateTranslator() {
    QueryTranslatorBase dvsv = new OfxQueryTranslator();
    return dvsv;
  }
}
}
