/*
 * Fetches view names and their definitions from a remote object through a RemoteInvoker, once per
 * loader. LoadViews lists the names, then requests each definition by name, filling two parallel
 * arrays. CanLoadView always declines.
 */
namespace QueryEngine
{
    using System;
    using System.Collections.Generic;

    internal sealed class ViewNameLoader : ViewLoaderBase {
        // Fields
        private RemoteInvoker invoker;
        private object viewSource;

        // Methods
        public ViewNameLoader(DataConnection connection, object viewSource) : base(connection)
        {
            this.viewSource = viewSource;
            if (this.viewSource != null)
            {
                this.isEnabled = true;
            }
        }

        protected internal override void LoadViews()
        {
            List<string> list;
            int index;
            object definition;
            if (this.viewNames != null)
            {
                // Non-null names mean the views are already loaded, so later calls make no remote
                // requests.
                return;
            }
            // Two method slots: slot 0 lists views with no arguments, and slot 1 fetches one view
            // by its string name.
            this.invoker = new RemoteInvoker(this.viewSource, 2);
            this.invoker.RegisterMethod(0, "listViews", new Type[0]);
            this.invoker.RegisterMethod(1, "getView", new Type[] { typeof(string) });
            object remoteObject = this.invoker.Invoke(0, new object[0]);
            // Any other result, including null, leaves both arrays empty, which also counts as
            // loaded.
            if (!(remoteObject is List<string>))
            {
                this.viewNames = new string[0];
                this.viewDefinitions = new string[0];
                return;
            }
            list = (List<string>) remoteObject;
            this.viewNames = list.ToArray();
            this.viewDefinitions = new string[this.viewNames.Length];
            for (index = 0; index < this.viewNames.Length; index++)
            {
                definition = this.invoker.Invoke(1, new object[] { this.viewNames[index] });
                // A null definition is stored as an empty string so the two arrays stay aligned by
                // index. A non-string result fails the cast.
                if (definition == null)
                {
                    this.viewDefinitions[index] = "";
                }
                else
                {
                    this.viewDefinitions[index] = (string) definition;
                }
            }
        }

        protected internal override bool CanLoadView(int index, string name, ColumnSet columns)
        {
            return false;
        }
    }
}
