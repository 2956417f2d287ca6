/*
 * Base for the elements of a qbXML request: WriteTo hands wX an opening tag, the body and a
 * closing tag, and subclasses change the output by overriding IsActive, WriteBody or the tag
 * writers.
 */
namespace QuickBooksAdapter
{
	internal class TagElement
	{
        private string tagName = "";
        private string body = "";
        public TagElement(string tagName) : this(tagName, "")
        {
        }
        public TagElement(string tagName, string body)
        {
            this.tagName = tagName;
            this.body = body;
        }
        /// <summary>
        /// When IsActive returns false, not even an empty element is written.
        /// </summary>
        public virtual void WriteTo(QbXmlBuffer buffer)
        {
            if (this.IsActive())
            {
                this.WriteOpenTag(buffer);
                WriteBody(buffer);
                this.WriteCloseTag(buffer);
            }
        }
        protected virtual void WriteOpenTag(QbXmlBuffer buffer)
        {
            buffer.wX("<");
            buffer.wX(this.tagName);
            buffer.wX(">");
        }
        protected virtual void WriteCloseTag(QbXmlBuffer buffer)
        {
            buffer.wX("</");
            buffer.wX(this.tagName);
            buffer.wX(">");
        }
        protected virtual void WriteBody(QbXmlBuffer buffer)
        {
            buffer.wX(this.body);
        }
        /// <summary>
        /// Always true here, so overrides decide when an element is left out.
        /// </summary>
        public virtual bool IsActive()
        {
            bool active = true;
            return active;
        }
    }
}
