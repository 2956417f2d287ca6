/*
 * Collects name-to-text pairs from the elements matched by the inherited path handler into the
 * ColumnOptions returned by GetResult.
 */
using System;

namespace QueryEngine {
internal sealed class ExtraInfoBuilder : XmlPathHandler {
    public ColumnOptions GetResult() {
        return values;
    }

	private string currentName = null;
	private ColumnOptions values = new ColumnOptions();

	public override void StartElement(string xmlFile, string xmlURI, string xsdURI, bool w) {
		currentName = null;

		base.StartElement(xmlFile, xmlURI, xsdURI, w);

		// Only the first attribute is checked, and it must be called name in any letter case;
		// otherwise the element contributes nothing.
		if (InMatch && Attributes.GetCount() > 0) {
			String rn = Attributes.GetName(0);

			if (rn != null && StringUtil2.EqualsIgnoreCase(rn,"name")) {
				currentName = Attributes.GetValue(0);
			}
		}
	}

	public override void EndElement(string xmlFile, string xmlURI, string xsdURI, bool w) {
		if (InMatch && currentName != null) {
			if (!MetadataHelper.IsNullOrEmpty(currentName) && Text != null) {
				// Empty names and elements without text are ignored, and for a repeated name the
				// first value is kept.
				if (!values.ContainsKey(currentName)) {
					values.Put(currentName,Text.ToString());
				}
			}
		}

		base.EndElement(xmlFile, xmlURI, xsdURI, w);
	}
}
}
