/*
 * Exposes the ASP.NET context that is current at construction: user identity and roles, server
 * path mapping, and factories for request, response and session wrappers. The context is captured
 * once, so later calls refer to that request even from a thread where HttpContext.Current differs.
 * Each call to GetRequest, GetResponse or GetSession builds a new wrapper.
 */
using System.Web;

namespace App.Session
{
    internal sealed class WebRequestContext : IRequestContext
    {
        private HttpContext context = null;
        public WebRequestContext()
        {
            this.context = HttpContext.Current;
        }

        public string GetAuthenticationType()
        {
            string result = this.context.User.Identity.AuthenticationType;
            return result;
        }

        public IRequestReader GetRequest()
        {
            IRequestReader result = new WebRequestReader(this.context.Request);
            return result;
        }

        public IResponseWriter GetResponse()
        {
            IResponseWriter result = new WebResponseWriter(this.context.Response);
            return result;
        }

        public ISessionStore GetSession()
        {
            ISessionStore result = new WebSessionStore(this.context);
            return result;
        }

        /// <summary>
        /// Returns null rather than throwing when there is no user or no identity. An
        /// unauthenticated identity can still give an empty name.
        /// </summary>
        public string GetUserName()
        {
            string result;
            bool anonymous = this.context.User == null || this.context.User.Identity == null;
            if (!anonymous)
            {
                result = this.context.User.Identity.Name;
            }
            else
            {
                result = null;
            }

            return result;
        }

        public bool IsAuthenticated()
        {
            bool result = this.context.Request.IsAuthenticated;
            return result;
        }

        /// <summary>
        /// Without a user, every role check returns false.
        /// </summary>
        public bool IsInRole(string role)
        {
            bool result;
            bool anonymous = this.context.User == null;
            if (!anonymous)
            {
                result = this.context.User.IsInRole(role);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Turns a virtual path such as "~/data/x.xml" into the physical path under the application
        /// root.
        /// </summary>
        public string MapServerPath(string path)
        {
            string result = this.context.Server.MapPath(path);
            return result;
        }
    }
}
