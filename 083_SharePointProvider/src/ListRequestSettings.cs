/*
 * Holds the settings for one list request (site URL, list name, filter, view name, folder path and
 * user name), each in its own XmlBuilder, plus a current row counter. Getters return the builder's
 * S() text and setters pass the value to v(). Nothing validates or links the fields, so callers
 * may set them in any order.
 */
using System.Security.Authentication;

namespace SharePointProvider
{
    internal sealed class ListRequestSettings
    {
        private XmlBuilder siteUrl = new XmlBuilder();
        private XmlBuilder listName = new XmlBuilder();
        private XmlBuilder filter = new XmlBuilder();
        private XmlBuilder viewName = new XmlBuilder();
        private XmlBuilder folderPath = new XmlBuilder();
        private XmlBuilder userName = new XmlBuilder();

        /// <summary>
        /// currentRow is a plain counter with no range check: any int, negative values included, is
        /// stored and returned unchanged.
        /// </summary>
        private int currentRow = 0;

        public ListRequestSettings()
        {
            currentRow = 0;
        }

        /// <summary>
        /// Each call reads S() from the builder again, so a value set later shows up in the next
        /// read.
        /// </summary>
        public string GetSiteUrl()
        {
            string k = this.siteUrl.S();
            return k;
        }

        public string GetListName()
        {
            string k = this.listName.S();
            return k;
        }

        public string GetViewName()
        {
            string k = viewName.S();
            return k;
        }

        public string GetFolderPath()
        {
            string k = this.folderPath.S();
            return k;
        }

        public string GetUserName()
        {
            string k = userName.S();
            return k;
        }

        public int GetCurrentRow()
        {
            int k = currentRow;
            return k;
        }

        public void SetSiteUrl(string value)
        {
            this.siteUrl.v( value );
        }

        public void SetListName(string value)
        {
            this.listName.v( value );
        }

        public void SetFilter(string value)
        {
            this.filter.v( value );
        }

        public void SetViewName(string value)
        {
            viewName.v( value );
        }

        public void SetFolderPath(string value)
        {
            this.folderPath.v( value );
        }

        public void SetUserName(string value)
        {
            userName.v( value );
        }

        public void SetCurrentRow(int value)
        {
            currentRow = value;
        }
    }
}
