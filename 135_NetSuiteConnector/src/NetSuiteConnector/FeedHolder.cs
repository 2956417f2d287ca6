/*
 * Owns a new element named "feed", the parent under which the feed's entries are placed. Clone is
 * shallow, so a copy shares that same element with the original.
 */
namespace NetSuiteConnector {
    internal sealed class FeedHolder: SchemaReaderBase {
        private int totalResults = 0;

        private int startIndex = 0;

        private int itemsPerPage = 0;

        private int entryCount = 0;

        private XmlNode feedElement = null;

        public bool IsDirty = false;

        public FeedHolder() {
            feedElement = new XmlNode();
            feedElement.SetLocalName("feed");
        }

        public XmlNode GetFeedElement() {
            XmlNode element = feedElement;
            return element;
        }

        /// <returns>A shallow copy of this object</returns>
        public override object Clone() {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
