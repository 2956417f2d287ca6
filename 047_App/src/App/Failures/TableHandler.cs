/*
 * Captures the display name and reference of a table element from the text fed through this
 * handler. HHl builds a StringLookup over this instance, makes it the writer's sink and then calls
 * the base setup. HHi passes each text to the lookup before the base class handles it. When
 * WritePathFlagged sees a table element, it reads displayName and ref from the lookup into the
 * fields that DisplayName and Reference return, which PartRegistry reads back by index.
 */
using System;

namespace App.Failures
{
    /// <summary>
    /// Reads the table element of a tableN.xml part.
    /// </summary>
    internal sealed class TableHandler : StringSlot, IPathWriter
    {

        private StringLookup lookup;
        private string displayName;
        private string reference;

        public override void HHi(string text)
        {
            // The lookup is created only in HHl, so HHl must run before any text arrives here.
            lookup.jy(text);
            base.HHi(text);
        }

        public override void HHl(LogWriterBase writer)
        {
            lookup = new StringLookup(this, new object());
            lookup.jj("CacheContent=false");
            lookup.L(false);
            lookup.jj("TreatEntityAsText=true");
            lookup.M(false);
            lookup.jj("PreserveWhitespace=true");
            writer.SetSink(this);
            base.HHl(writer);
        }

        public string DisplayName()
        {
            return this.displayName;
        }

        public string Reference()
        {
            return this.reference;
        }

        // Interface implementation.

        public void WritePath(string a)
        {
        }

        public void WriteFolder(string a)
        {
        }

        public void WritePathRecord(string a, string b, string c, bool e)
        {
        }

        public void WriteFile(string a)
        {
        }

        public void WritePathIndexed(int a, string b)
        {
        }

        public void WritePathList(string a, string[] b)
        {
        }

        public void WriteRoot(string a)
        {
        }

        public void WriteLink(string a)
        {
        }

        public void WriteTarget(string a)
        {
        }

        public void WritePathPair(string a, string b)
        {
        }

        /// <summary>
        /// Receives notification of the start of an element.
        /// </summary>
        /// <param name="namespaceURI">Namespace URI.</param>
        /// <param name="localName">Local tag name.</param>
        /// <param name="qName">Qualified tag name.</param>
        /// <param name="stillOpen">If the element is still open.</param>
        public void WritePathFlagged(string namespaceURI, string localName, string qName, bool stillOpen)
        {
            // A prefixed name such as x:table is cut after its colon, so prefixed and plain table
            // elements both match.
            int prefixEnd = localName.IndexOf(":");
            if (prefixEnd >= 0)
                localName = PathUtil.K(localName, prefixEnd + 1);
            if (localName.Equals("table"))
            {
                // Both fields stay null until a table element is seen, and each later table
                // element overwrites them.
                displayName = lookup.jB("displayName");
                reference = lookup.jB("ref");
            }
        }

        public void WritePathNamed(string a, string b)
        {
        }
    }
}
