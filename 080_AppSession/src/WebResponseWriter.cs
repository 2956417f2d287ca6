/*
 * Forwards IResponseWriter calls to the HttpResponse given at construction. The only added logic
 * is SetStatus, which sets the code before the description.
 */
using System.Web;

namespace App.Session
{
    internal sealed class WebResponseWriter : IResponseWriter
    {
        private HttpResponse response = null;
        public WebResponseWriter(HttpResponse response)
        {
            this.response = response;
        }

        public void AddHeader(string name, string value)
        {
            this.response.AddHeader(name, value);
        }

        public void AppendCookie(string name, string value)
        {
            this.response.AppendCookie(new HttpCookie(name, value));
        }

        /// <summary>
        /// HttpResponse.End throws ThreadAbortException to stop the request, so statements after
        /// the call do not run.
        /// </summary>
        public void EndResponse()
        {
            this.response.End();
        }

        public void SetStatus(int code, string description)
        {
            this.SetStatusCode(code);
            this.SetStatusDescription(description);
        }

        public bool GetBufferOutput()
        {
            bool result = this.response.BufferOutput;
            return result;
        }

        public void SetStatusCode(int code)
        {
            this.response.StatusCode = code;
        }

        public int GetStatusCode()
        {
            int result = this.response.StatusCode;
            return result;
        }

        public void SetStatusDescription(string description)
        {
            this.response.StatusDescription = description;
        }

        public void RedirectTo(string url)
        {
            // Passing false leaves the request running after the redirect status and location are
            // set.
            this.response.Redirect(url, false);
        }

        public void WriteFileContent(string path)
        {
            this.response.WriteFile(path);
        }

        /// <summary>
        /// With buffering off, output is sent as it is written, and once it starts, headers and
        /// status can no longer be changed.
        /// </summary>
        public void SetBufferOutput(bool buffer)
        {
            this.response.BufferOutput = buffer;
        }

        public string GetRedirectLocation()
        {
            string result = this.response.RedirectLocation;
            return result;
        }
    }
}
