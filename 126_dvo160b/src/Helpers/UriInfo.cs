/*
 * Parses a URL string once into a System.Uri and exposes selected parts of it through getters that
 * read the parsed object without parsing again.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Management;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Data.Common;
using System.Data.Odbc;
using System.Drawing.Design;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.VisualBasic;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.Configuration;

namespace Helpers{
    //'#########################################################
    //'##########        Uri functions           ###############
    //'#########################################################
    class UriInfo {
        private Uri _uri;

        public UriInfo(string url) {
            // Throws here if the string is null, malformed or relative, so any UriInfo that exists
            // holds an absolute URI.
            _uri = new Uri(url);
        }

        public string GetHost() {
            return _uri.Host;
        }

        public string GetAbsolutePath() {
            return _uri.AbsolutePath;
        }

        public string GetLocalPath() {
            return _uri.LocalPath;
        }

        public int GetPort() {
            return _uri.Port;
        }

        public string GetScheme() {
            return _uri.Scheme;
        }

        public bool IsDefaultPort() {
            return _uri.IsDefaultPort;
        }
    } 
}
