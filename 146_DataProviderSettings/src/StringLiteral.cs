/*
 * Holds a piece of text as an expression node. It reports IsNull as false, GetValue returns a
 * fresh null value, and the text is reachable only through GetText; Clone builds a new node with
 * the same text.
 */
namespace DataProviderSettings
{
    internal class StringLiteral : EntityLink
    {
        private readonly string text;

        public StringLiteral(string text)
        {
            this.text = text;
        }
        public override bool IsNull()
        {
            bool result = false;
            return result;
        }
        public override ColumnMapping GetValue()
        {
            ColumnMapping result = ColumnMapping.CreateNull();
            return result;
        }
        public override object Clone()
        {
            object copy = new StringLiteral(this.text);
            return copy;
        }
        protected override void CopyFrom(EntityLink source)
        {
        }
        public string GetText()
        {
            string result = this.text;
            return result;
        }
    }
}
