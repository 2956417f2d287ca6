/*
 * Parses a URI string once at construction and exposes parts of the parsed Uri through read-only
 * getters.
 */
using System;
using System.Net.Security;
using Microsoft.Win32;
using System.Data.SqlTypes;
using System.Management;
using System.Security.Cryptography;
using System.Web;
using Microsoft.VisualBasic;
using App.Models;

namespace App.Models
{
    internal class UriInspector
    {
        private Uri uri;
        public UriInspector(string uriString)
        {
            // Throws on null, relative or malformed input, so each getter can rely on a parsed
            // absolute URI.
            uri = new Uri(uriString);
        }
        public string GetHost()
        {
            return uri.Host;
        }
        public string GetAbsolutePath()
        {
            return uri.AbsolutePath;
        }
        public string GetLocalPath()
        {
            return uri.LocalPath;
        }
        public int GetPort()
        {
            // With no port in the string, the scheme default is returned, such as 443 for an https
            // URI.
            return uri.Port;
        }
        public string GetScheme()
        {
            return uri.Scheme;
        }
        public bool IsDefaultPort()
        {
            return uri.IsDefaultPort;
        }
    }
}
