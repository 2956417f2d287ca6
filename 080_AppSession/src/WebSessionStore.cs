/*
 * Reads and writes string values in the ASP.NET session of a given HttpContext. When the context
 * has no session, listing keys returns an empty array, reads return null and writes are dropped.
 */
using System.Web;

namespace App.Session
{
    internal sealed class WebSessionStore : ISessionStore
    {
        private HttpContext context = null;
        public WebSessionStore(HttpContext context)
        {
            this.context = context;
        }

        public string[] GetSessionKeys()
        {
            int count = context.Session != null ? context.Session.Count : 0;
            string[] keys = new string[count];
            for (int index = 0; index < count; index++)
            {
                // Keys are read by position, so the session must not change between reading Count
                // and finishing the loop.
                keys[index] = context.Session.Keys[index].ToString();
            }

            return keys;
        }

        public string GetSessionValue(string key)
        {
            object value = null;
            string result;
            bool missing = context.Session == null;
            if (!missing)
            {
                value = context.Session[key];
            }

            // A stored object comes back through ToString, so a non-string value is returned in
            // its text form.
            result = value != null ? value.ToString() : null;
            return result;
        }

        public void SetSessionValue(string key, string value)
        {
            bool missing = context.Session == null;
            if (!missing)
            {
                context.Session[key] = value;
            }
        }
    }
}
