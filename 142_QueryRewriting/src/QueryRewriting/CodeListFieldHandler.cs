/*
 * Reads a code-list file as a stream of XML element events and stores each Field's codes in the
 * shared SchemaRegistry under that Field's Name attribute. ParseCodeList clears any pending field
 * before parsing. A Field start opens a fresh list, each Value start appends its Code attribute,
 * and the Field end hands the list to the registry and clears the pending state.
 */
namespace QueryRewriting
{
	internal sealed class CodeListFieldHandler : EdiScanner
	{
		private SchemaRegistry registry;
		private ObjectList codes = null;
		private string fieldName = null;

		public CodeListFieldHandler(SchemaRegistry registry) : base((object) null, new object())
		{
			this.registry = registry;
		}

		public void ParseCodeList(string path)
		{
			this.fieldName = null;
			this.codes = null;
			this.ResetState();
			this.SetNamespaceAware(false);
			this.ParseFile(path);
		}

		public override void OnElementStart(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringHelper2.EqualsIgnoreCase(localName, "Field"))
			{
				this.codes = new ObjectList();
				// The name is captured at the start tag because attributes are read at element
				// start, and it stays pending until the matching end tag registers the list.
				this.fieldName = this.GetAttribute("Name");
			}
			else if (StringHelper2.EqualsIgnoreCase(localName, "Value"))
			{
				this.codes.Add(this.GetAttribute("Code"));
			}
		}

		public override void OnElementEnd(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			if (StringHelper2.EqualsIgnoreCase(localName, "Field"))
			{
				this.registry.RegisterCodeList(this.fieldName, this.codes);
				this.fieldName = null;
				this.codes = null;
			}
		}
	}
}
