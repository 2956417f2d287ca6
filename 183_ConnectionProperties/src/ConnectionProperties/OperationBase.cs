/*
 * Runs an operation through a chain of record transformers chosen by operation kind. Execute
 * stores the context, PrepareParameters parses the kind from the input "_op" attribute and
 * instantiates each registered transformer type for that kind, every transformer's Begin runs,
 * then Configure does the actual work, then every End runs. Records that work produces come back
 * through WriteRecord, which lets transformers handle or consume them before anything is pushed.
 * Types registered after an Execute take effect only on a later one, and the transformer list
 * persists across calls.
 */
namespace ConnectionProperties {
    using System;
    using System.Collections;

    internal partial class OperationBase : CallDefinition, ILinkVisitor {
        protected internal ContextHandle Context;
        private CallDefinition delegateCommand;

        public virtual void Execute(ContextHandle a) {
            // The context must be set first because PrepareParameters and Configure read it.
            this.Context = a;
            PrepareParameters();
            ItemTransformer c;
            ColumnEnumerator<ItemTransformer> d = transformers.Iterate();
            try {
                while (d.MoveNext()) {
                    c = d.Current;
                    c.Begin(this.Context);
                }
            }
            finally {
                if (d != null) {
                    d.Dispose();
                }
            }

            // Runs between all Begin calls and all End calls; subclasses override it with the real
            // work.
            Configure();
            d = transformers.Iterate();
            try {
                while (d.MoveNext()) {
                    c = d.Current;
                    c.End(a);
                }
            }
            finally {
                if (d != null) {
                    d.Dispose();
                }
            }
        }
        public virtual void Configure() {
            if (delegateCommand == null) {
                // Without a delegate command the base has nothing to run, so subclasses that do
                // not set one must override this method.
                throw ErrorFactory.CreateInternalError("You must override this method.");
            }

            // This object is passed as visitor so produced records can come back to it.
            this.Context.Invoke(delegateCommand, this.Context.GetInput(), this);
        }
        /// <summary>
        /// Passes one record through the transformer chain, then pushes it unless a transformer
        /// consumed it.
        /// </summary>
        public void WriteRecord(IItem outMessage) {
            bool ret = false;
            ItemTransformer transformer;
            ColumnEnumerator<ItemTransformer> d = transformers.Iterate();
            try {
                while (d.MoveNext()) {
                    transformer = d.Current;
                    // Every transformer reached inspects the record, even one that then turns out
                    // not applicable.
                    transformer.Inspect(outMessage);
                    if (transformer.IsApplicable()) {
                        transformer.Apply(outMessage);
                        // Consumption is remembered but does not stop the loop; only StopsChain
                        // ends it early.
                        if (transformer.ConsumesItem()) {
                            ret = true;
                        }

                        if (transformer.StopsChain()) {
                            break;
                        }
                    }
                }
            }
            finally {
                if (d != null) {
                    d.Dispose();
                }
            }

            // Example: with two applicable transformers where the first consumes and the second
            // stops the chain, both apply and nothing is pushed; if neither consumes, the record
            // is pushed.
            if (!ret) {
                // When copying is off, the output item is pushed as it stands.
                if (copyItemToOutput) {
                    OperationHelper.CopyRecord(outMessage, this.Context.GetOutput());
                }

                this.Context.PushOutput();
            }
        }
        private ContextVariables<int, Type> parameterTypes = new ContextVariables<int, Type>();
        private ContextVariables<int, CommandKind> parameterKinds = new ContextVariables<int, CommandKind>();
        private ResultList<int> parameterKeys = new ResultList<int>();
        /// <summary>
        /// Keys are assigned in registration order starting at 0: the first call gets key 0, the
        /// second key 1, and so on.
        /// </summary>
        public void RegisterParameter(Type a, CommandKind b) {
            int c = parameterKeys.Size();
            parameterTypes.Put(c, a);
            parameterKinds.Put(c, b);
            parameterKeys.Add(c);
        }

        private CommandKind commandKind = CommandKind.None;
        private ItemList2<ItemTransformer> transformers = new ItemList2<ItemTransformer>();
        public void PrepareParameters() {
            int key;
            // The kind is parsed only while it is still None, so a kind set earlier is kept.
            if (commandKind == CommandKind.None) {
                ParseCommandKind(this.Context.GetInput().GetAttr("_op"));
            }

            IEnumerator d = parameterKeys.GetEnumerator();
            try {
                while (d.MoveNext()) {
                    key = (int)d.Current;
                    // A type is added only for the current kind, when that kind is enabled, and
                    // when no transformer of exactly that type exists yet, so repeated Execute
                    // calls do not add duplicates.
                    if (parameterKinds.Get(key).Equals(commandKind) && IsKindEnabled(commandKind) && !OperationHelper.ContainsType(transformers.ToArray(), parameterTypes.Get(key))) {
                        transformers.Add((ItemTransformer)OperationHelper.CreateInstance(parameterTypes.Get(key)));
                    }
                }
            }
            finally {
                var e = d as IDisposable;
                if (e != null) {
                    e.Dispose();
                }
            }

            // copyitemtooutputitem is parsed with false as the default.
            copyItemToOutput = PropertyNameValidator.ParseBoolean(this.Context.GetProperty("copyitemtooutputitem"), false);
        }

        private bool copyItemToOutput = false;
        private bool IsKindEnabled(CommandKind a) {
            bool ret;
            if (a.Equals(CommandKind.Select)) {
                // Select transformers are turned off when TypeMapper reports passthrough; every
                // other kind is enabled.
                ret = !TypeMapper.IsPassthrough(this.Context);
            }
            else {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Each name is tested through PropertyNameValidator.Matches in turn; text matching none of
        /// them resets the kind to None.
        /// </summary>
        public void ParseCommandKind(string a) {
            if (PropertyNameValidator.Matches(a, "select", true)) {
                commandKind = CommandKind.Select;
            }
            else if (PropertyNameValidator.Matches(a, "insert", true)) {
                commandKind = CommandKind.Insert;
            }
            else if (PropertyNameValidator.Matches(a, "update", true)) {
                commandKind = CommandKind.Update;
            }
            else if (PropertyNameValidator.Matches(a, "listviews", true)) {
                commandKind = CommandKind.ListViews;
            }
            else if (PropertyNameValidator.Matches(a, "listtables", true)) {
                commandKind = CommandKind.ListTables;
            }
            else if (PropertyNameValidator.Matches(a, "listcolumns", true)) {
                commandKind = CommandKind.ListColumns;
            }
            else {
                commandKind = CommandKind.None;
            }
        }

        public string GetTag() {
            var ret = string.Empty;
            return ret;
        }
    }
}
