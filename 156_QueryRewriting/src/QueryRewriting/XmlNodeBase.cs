/*
 * Holds a node's caption, content, optional label and data type, and turns them into a column
 * description through ToElement. SetOwner must be called before ToElement, which reads Owner.x to
 * decide whether each name string goes through StringUtil2.Cy.
 */
namespace QueryRewriting
{
    internal class XmlNodeBase
    {
        protected internal string Caption;
        protected internal string Content;
        private string label;
        /// <summary>
        /// The two shorter constructors keep this default of 16, which ToElement maps to a size of
        /// 255.
        /// </summary>
        private int dataType = 16;
        protected internal ProviderOptions Owner;

        public XmlNodeBase()
        {
        }

        public XmlNodeBase(string caption, string content)
        {
            Caption = caption;
            Content = content;
        }

        public XmlNodeBase(string caption, string content, string label, int dataType)
        {
            Caption = caption;
            Content = content;
            this.label = label;
            this.dataType = dataType;
        }

        public void SetOwner(ProviderOptions owner)
        {
            this.Owner = owner;
        }

        public virtual ColumnInfo2 ToElement(int ordinal, string tableName)
        {
            // Only type 16 has the fixed size 255; every other type asks the shared converter for
            // its size.
            int size = dataType == 16 ? 255 : converter.Kn(dataType);
            // The table name and the caption are each passed twice, and Owner.x decides for every
            // name argument whether StringUtil2.Cy is applied.
            return new ColumnInfo3(ordinal, Owner.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen", Owner.x ? StringUtil2.Cy("SAPERP") : "SAPERP", Owner.x ? StringUtil2.Cy(tableName) : tableName, Owner.x ? StringUtil2.Cy(tableName) : tableName, Owner.x ? StringUtil2.Cy(Caption) : Caption, Owner.x ? StringUtil2.Cy(Caption) : Caption, dataType, 0, size, converter.Kj(dataType), converter.Kd(dataType), false, false, false, true, false, false, false, remarks, null, null);
        }

        public virtual string GetContent()
        {
            return Content;
        }

        public string GetLabel()
        {
            return label;
        }

        /// <summary>
        /// Static, so one converter is shared by all instances.
        /// </summary>
        private static XmlConverter converter = new XmlConverter(null);
        private string remarks = null;
    }
}
