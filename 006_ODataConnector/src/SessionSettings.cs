/*
 * Holds one session's settings as mutable fields, which default to empty strings and false, and
 * copies those values onto another instance.
 */
namespace ODataConnector
{
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Web;
    using System.Windows.Forms;
    internal sealed class SessionSettings
    {
        /// <summary>
        /// Overwrites the target's eight scalar fields, while Details is not copied, so the target
        /// keeps its own list; a null target throws on the first assignment.
        /// </summary>
        public void CopyTo(SessionSettings a)
        {
            a.Name = this.Name;
            a.Description = this.Description;
            a.Path = this.Path;
            a.Url = this.Url;
            a.Token = this.Token;
            a.Email = this.Email;
            a.IsEnabled = this.IsEnabled;
            a.IsVisible = this.IsVisible;
        }
        internal string Name = "";
        internal string Description = "";
        internal string Path = "";
        internal string Url = "";
        internal string Token = "";
        internal string Email = "";
        internal bool IsEnabled = false;
        internal bool IsVisible = false;
        internal NameValueList Details = new NameValueList();
    }
}
