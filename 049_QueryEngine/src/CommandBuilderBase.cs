/*
 * Holds the connection, the parameter values and the session options that subclasses read while
 * building a command; SetParameters and SetOptions should be called before BuildCommand, whose
 * behavior code each subclass interprets.
 */
using System;

namespace QueryEngine {
    internal abstract class CommandBuilderBase {
        protected internal DataConnection context;
        protected internal DataValueCollection parameters;
        protected internal SessionContext options;
        public CommandBuilderBase(DataConnection connection) {
            this.context = connection;
        }
        public void SetParameters(DataValueCollection values) {
            this.parameters = values;
        }
        public void SetOptions(SessionContext session) {
            this.options = session;
        }
        public abstract DbConnection2 BuildCommand(Int32 behavior);
    }
}
