/*
 * Counts id attributes seen across start-element events of a markup parse. An attribute counts
 * when its local name ends with :id or passes StringHelper.sj against id, and its value passes sj
 * against the value given to SetExpectedValue. GetDisableEntityEvent turns true once the count
 * exceeds one.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider {
  internal sealed class ElementMatchCounter : MarkupParser {
    private string expectedValue = "";
    private int matchCount = 0;
    public ElementMatchCounter(object owner, object context) : base(owner, context) {
    }
    public void SetExpectedValue(string value) {
      this.expectedValue = value;
    }
    public bool GetDisableEntityEvent() {
      bool multiple = this.matchCount > 1;
      return multiple;
    }
    public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
      base.OnStartElement(namespaceUri, localName, qualifiedName, isEmpty);
      for (int i = 0; i < this.GetAttributes().Count; i++) {
        XmlAttribute attribute = (XmlAttribute)this.GetAttributes()[i];
        string name = attribute.GetLocalName();
        bool isId = StringHelper.sj("id", name) || name.EndsWith(":id", StringComparison.Ordinal);
        if (isId && StringHelper.sj(this.expectedValue, attribute.GetValue())) {
          this.matchCount++;
        }
      }
    }
  }
}
