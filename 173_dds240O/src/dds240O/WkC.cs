using EvdeFen.AmazonDynamoDB;

namespace dds240O {
	/// <summary>
	/// Reads a code list file into the schema, with one list per Field element holding the Code of
	/// each nested Value.
	/// </summary>
	internal sealed class WkC : WtF {

		private Wkj schema;
		private dRs codes = null;
		private string fieldName = null;

		public WkC(Wkj schema) : base(null, new object()) {
			this.schema = schema;
		}

		public void J(string path) {
			fieldName = null;
			codes = null;
			ppG();
			AR(false);
			MR(path);
		}

		public override void XG(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (IWz.ir(localName, "Field")) {
				codes = new dRs();
				fieldName = ME("Name");
			}
			else if (IWz.ir(localName, "Value")) {
				// A Value outside a Field hits a null list here.
				codes.Add(ME("Code"));
			}
		}

		public override void Xy(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// Compared on the local name, like the start handler, so a prefixed Field end
			// tag is stored too.
			if (IWz.ir(localName, "Field")) {
				schema.C(fieldName, codes);
				fieldName = null;
				codes = null;
			}
		}
	}
}
