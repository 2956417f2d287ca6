/*
 * Forwards GetKeys and Translate unchanged to an OfxQueryTranslatorCore created with each
 * instance.
 */
namespace OfxStatements {
internal class OfxQueryTranslator : QueryTranslatorBase {
  public override ItemList<string> GetKeys() {
    ItemList<string> ssv = this.translator.GetKeys();
    return ssv;
  }

  public override string Translate(string text, QueryContext isv) {
    string osv = this.translator.Translate(text, isv);
    return osv;
  }

  private OfxQueryTranslatorCore translator = new OfxQueryTranslatorCore();
}
}
