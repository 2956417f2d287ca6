/*
 * Returns a WebRequestContext for the current ASP.NET request. It returns null when there is no
 * HttpContext or when its Request cannot be read.
 */
using System;

namespace App.Session
{
    internal static class RequestContextFactory
    {
        public static IRequestContext CreateContext()
        {
            IRequestContext context = null;
            if (System.Web.HttpContext.Current != null)
            {
                // Reading Request throws HttpException where the context has no request, for
                // example during application start; the catch then leaves null.
                try
                {
                    System.Web.HttpRequest request;
                    request = System.Web.HttpContext.Current.Request;
                    context = new WebRequestContext();
                }
                catch (Exception)
                {
                }
            }

            return context;
        }
    }
}
