/*
 * Builds a list whose AddLine wraps each raw text line in a TextItem entry and appends it,
 * creating the list on first use.
 */
namespace QbXmlRequests
{
    internal sealed class TextItemList : LineContainer
    {
        internal TextItemList(object owner, string prefix, string name, string xmlName, string itemName, int mode, int category, int flags) : base(owner, prefix, name, xmlName, itemName, mode, category, flags)
        {
        }
        public override void AddLine(string text)
        {
            if (this.Lines == null)
            {
                this.Lines = new ObjectList();
            }
            this.Lines.Add(new TextItem(text));
        }
    }
}
