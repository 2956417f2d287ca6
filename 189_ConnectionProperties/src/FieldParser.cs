/*
 * Reads a code-list XML file into the shared SchemaContext. Each Field element starts a new list
 * named by its Name attribute, each Value element adds its Code attribute to that list, and the
 * closing Field registers the list through AddCodeList. Element names are compared without regard
 * to case.
 */
namespace ConnectionProperties
{
    internal sealed class FieldParser : AtomXmlWriter
    {
        private SchemaContext context;
        private NodeList codes = null;

        private string fieldName = null;

        public FieldParser(SchemaContext schemaContext) : base(null, new object())
        {
            context = schemaContext;
        }

        /// <summary>
        /// Clears any half-built list left by an earlier parse, resets the parser and turns
        /// validation off before reading the file.
        /// </summary>
        public void ParseFieldDocument(string fileName)
        {
            fieldName = null;
            codes = null;
            this.ResetState();
            this.SetValidation(false);
            this.ParseFile(fileName);
        }

        public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool flag)
        {
            if (StringUtil.EqualsIgnoreCase(localName, "Field") == true)
            {
                codes = new NodeList();
                fieldName = this.GetAttribute("Name");
            }
            else if (StringUtil.EqualsIgnoreCase(localName, "Value") == true)
            {
                codes.Add(this.GetAttribute("Code"));
            }
        }

        public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool flag)
        {
            if (StringUtil.EqualsIgnoreCase(localName, "Field") == true)
            {
                context.AddCodeList(fieldName, codes);
                fieldName = null;
                codes = null;
            }
        }
    }
}
