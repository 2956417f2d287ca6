/*
 * Carries five text values (summary, detail, title, author and content), each in its own
 * XmlBuilder, plus a long version and a final flag. Each getter returns the builder's current S()
 * text or the stored value, and each setter replaces it through v() or plain assignment. No checks
 * and no links between fields exist, so any order of calls works, and a new instance starts at
 * version 0, not final.
 */
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SharePointProvider
{    
    internal sealed class SyncState
    {
        /// <summary>
        /// Accepts any long, negative values included; nothing here increments it, so it changes
        /// only through SetVersion.
        /// </summary>
        private long version = 0L;

        private XmlBuilder summary = new XmlBuilder();

        private XmlBuilder detail = new XmlBuilder();

        private XmlBuilder title = new XmlBuilder();

        private XmlBuilder author = new XmlBuilder();

        private XmlBuilder content = new XmlBuilder();

        /// <summary>
        /// Changes only through SetFinal; the constructor repeats the false initial value.
        /// </summary>
        private bool isFinal = false;

        public SyncState()
        {
            version = 0;

            isFinal = false;
        }

        public string GetSummary()
        {
            string t = this.summary.S();
            return t;
        }

        public string GetDetail()
        {
            string t = this.detail.S();
            return t;
        }

        public string GetTitle()
        {
            string t = this.title.S();
            return t;
        }

        public string GetContent()
        {
            string t = this.content.S();
            return t;
        }

        public string GetAuthor()
        {
            string t = this.author.S();
            return t;
        }

        public long GetVersion()
        {
            long t = this.version;
            return t;
        }

        public bool IsFinal()
        {
            bool t = this.isFinal;
            return t;
        }

        public void SetSummary(string value)
        {
            this.summary.v( value );
        }

        public void SetDetail(string value)
        {
            this.detail.v( value );
        }

        public void SetTitle(string value)
        {
            this.title.v( value );
        }

        public void SetAuthor(string value)
        {
            this.author.v( value );
        }

        public void SetContent(string value)
        {
            this.content.v( value );
        }

        public void SetVersion(long value)
        {
            version = value;
        }

        public void SetFinal(bool value)
        {
            isFinal = value;
        }
    }
}
