/*
 * Runs the connection test chosen by the TestConnectionBehavior setting when the handler is
 * initialized. Initialize keeps the context, takes the connection from its "connection" entry,
 * reads the setting and calls the matching virtual method. The setting defaults to
 * LIST_AND_READ_FILES and is passed through StringUtil.lW. Each default implementation throws a
 * not-supported error, so subclasses override the modes they handle and the remaining modes fail.
 */
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using Archiving;

namespace Archiving
{
    internal abstract class ConnectionTestBehavior : IRequestHandler
    {
        protected internal IConnectionContext properties;

        protected internal EvdeFenConnection connection;

        public void Initialize(IConnectionContext a)
        {
            this.properties = a;
            this.connection = (EvdeFenConnection) a.oo("connection");
            // The processed value is compared against the four names below, so any other value
            // reaches the default branch.
            string d = StringUtil.lW(StringUtil.No(this.connection.GetStringSetting("TestConnectionBehavior"), "LIST_AND_READ_FILES"));
            string e = d;
            switch (e)
            {
                case "LIST_AND_READ_FILES":
                    this.ListAndReadFiles();
                    break;
                case "READ_FILE":
                    this.ReadFile();
                    break;
                case "LIST_FILES":
                    this.ListFiles();
                    break;
                case "NO_OPERATION":
                    this.NoOperation();
                    break;
                // An unrecognised value throws an error with code 327683. Its message names the
                // property and lists the four accepted values joined by commas.
                default:
                {
                    ErrorReport.ErrorReportBuilder j = new ErrorReport.ErrorReportBuilder();
                    string m = "Invalid value provided for connection property {0}. Possible values: [{1}]";
                    object[] g = new object[2];
                    g[0] = "TestConnectionBehavior";
                    object[] o = g;
                    int p = 1;
                    string r = ", ";
                    string[] h = new string[4];
                    h[0] = "LIST_AND_READ_FILES";
                    h[1] = "READ_FILE";
                    h[2] = "LIST_FILES";
                    h[3] = "NO_OPERATION";
                    o[p] = StringUtil.Wu(r, h);
                    throw ExceptionFactory.CreateDefaultError(j.SetFormattedMessage(m, g).SetCode(327683).Build());
                }
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetDefaultSchema()
        {
            string a = "";
            return a;
        }

        /// <summary>
        /// The base versions of all four modes throw a message error naming the mode, so a subclass
        /// has to override each mode it supports.
        /// </summary>
        protected internal virtual void ListAndReadFiles()
        {
            ErrorReport.ErrorReportBuilder d = new ErrorReport.ErrorReportBuilder();
            string e = "{0} is not supported.";
            object[] a = new object[1];
            a[0] = "LIST_AND_READ_FILES";
            throw ExceptionFactory.CreateMessageError(d.SetFormattedMessage(e, a).Build());
        }

        protected internal virtual void ListFiles()
        {
            ErrorReport.ErrorReportBuilder d = new ErrorReport.ErrorReportBuilder();
            string e = "{0} is not supported.";
            object[] a = new object[1];
            a[0] = "LIST_FILES";
            throw ExceptionFactory.CreateMessageError(d.SetFormattedMessage(e, a).Build());
        }

        protected internal virtual void ReadFile()
        {
            ErrorReport.ErrorReportBuilder d = new ErrorReport.ErrorReportBuilder();
            string e = "{0} is not supported.";
            object[] a = new object[1];
            a[0] = "READ_FILE";
            throw ExceptionFactory.CreateMessageError(d.SetFormattedMessage(e, a).Build());
        }

        protected internal virtual void NoOperation()
        {
            ErrorReport.ErrorReportBuilder d = new ErrorReport.ErrorReportBuilder();
            string e = "{0} is not supported.";
            object[] a = new object[1];
            a[0] = "NO_OPERATION";
            throw ExceptionFactory.CreateMessageError(d.SetFormattedMessage(e, a).Build());
        }
    }
}
