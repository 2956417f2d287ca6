/*
 * Holds one ReaderWriterLock per LockHolder instance, kept in a private field that the class
 * itself never acquires or releases.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;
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

namespace Helpers {
    //'#########################################################
    //'################    Lock holder     #####################
    //'#########################################################
    class LockHolder {
        /// <summary>
        /// Field initializers run before the constructor body, so this lock is replaced before
        /// construction finishes.
        /// </summary>
        private ReaderWriterLock _lock = new ReaderWriterLock();
        public LockHolder() {
            // The lock the object actually keeps is the one created here.
            _lock = new ReaderWriterLock();
        }
    } 
}
