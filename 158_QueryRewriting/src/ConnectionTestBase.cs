/*
 * Runs a connection test chosen by the connection's TestConnectionBehavior property and dispatches
 * it to one of five overridable actions. Execute first stores the file system view and the
 * connection found in it under "connection", for those actions to use. Every action throws
 * not-supported here, so a subclass overrides the ones it offers and may narrow GetTestBehaviors
 * to limit the accepted values.
 */
using EvdeFen.Sql;

namespace QueryRewriting {
    internal abstract class ConnectionTestBase : IPathProvider
    {
        protected internal IFileSystemView fileSystem;
        protected internal DataConnection connection;


        public virtual void Execute(IFileSystemView b)
        {
            fileSystem = b;
            connection = (DataConnection)b.Get("connection");

            // A missing or empty property defaults to LIST_OR_READ_FILES, and upper-casing makes
            // the match case-insensitive, so "read_file" selects ReadFile.
            string behavior = StringUtil.ToUpper(StringUtil.IfEmpty(connection.GetLocalProperty("TestConnectionBehavior"), "LIST_OR_READ_FILES"));

            // A value missing from GetTestBehaviors, or listed there but without a case below,
            // falls through to the invalid-argument error that lists the accepted values.
            if (StringUtil.Contains(GetTestBehaviors(), behavior))
            {
                switch (behavior)
                {
                    case "LIST_OR_READ_FILES":
                        ListOrReadFiles();
                        return;
                    case "READ_FILE":
                        ReadFile();
                        return;
                    case "LIST_FILES":
                        ListFiles();
                        return;
                    case "NO_OPERATION":
                        NoOperation();
                        return;
                    case "AUTHENTICATE":
                        Authenticate();
                        return;
                }
            }
            throw ExceptionFactory.CreateArgumentException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("Invalid value provided for connection property {0}. Possible values: [{1}]", "TestConnectionBehavior", StringUtil.Join(", ", GetTestBehaviors())).SetCode(327683).Build());
        }

        public string GetDescription()
        {
            string description = "";
            return description;
        }

        /// <summary>
        /// This list both gates the switch and supplies the accepted values shown in the error
        /// message.
        /// </summary>
        protected internal virtual string[] GetTestBehaviors()
        {
            return new string[] { "LIST_OR_READ_FILES", "READ_FILE", "LIST_FILES", "NO_OPERATION", "AUTHENTICATE" };
        }

        /// <summary>
        /// Each default action throws not-supported, so only overridden actions can succeed.
        /// </summary>
        protected internal virtual void ListOrReadFiles()
        {
            throw ExceptionFactory.CreateNotSupportedException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("{0} is not supported.", "LIST_OR_READ_FILES").Build());
        }

        protected internal virtual void ListFiles()
        {
            throw ExceptionFactory.CreateNotSupportedException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("{0} is not supported.", "LIST_FILES").Build());
        }

        protected internal virtual void ReadFile()
        {
            throw ExceptionFactory.CreateNotSupportedException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("{0} is not supported.", "READ_FILE").Build());
        }

        protected internal virtual void NoOperation()
        {
            throw ExceptionFactory.CreateNotSupportedException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("{0} is not supported.", "NO_OPERATION").Build());
        }

        protected internal virtual void Authenticate()
        {
            throw ExceptionFactory.CreateNotSupportedException(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessageFormat("{0} is not supported.", "AUTHENTICATE").Build());
        }
    }
}
