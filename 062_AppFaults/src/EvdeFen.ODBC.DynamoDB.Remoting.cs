/*
 * Opens a file for writing through FileOpener.f, choosing FileMode.Append or FileMode.Create from
 * the append flag, and rethrows any failure as an IOException.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Net.Cache;
using System.Data.Common;
using System.Data.Odbc;
using System.Security.Principal;
using System.ServiceProcess.Design;
using System.Management;
using System.Management.Instrumentation;

namespace App.Faults
{
    internal sealed class FileWriter : FileWriterBase
    {
        /// <summary>
        /// Without append, FileMode.Create truncates an existing file instead of extending it.
        /// </summary>
        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                this.u = FileOpener.f(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Whatever exception type the open throws, callers see an IOException with the
                // same message, and the original is kept as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
