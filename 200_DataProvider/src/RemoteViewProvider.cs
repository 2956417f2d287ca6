/*
 * Reads view names and definitions through a MethodDispatcher from an object the caller supplies,
 * and offers no way to create, alter or drop views. A non-null source sets HasSource, which the
 * base IsEnabled reports.
 */
using System.Collections.Generic;
namespace DataProvider
{
    internal sealed class RemoteViewProvider : ViewProviderBase
    {
        private MethodDispatcher dispatcher;
        private object viewSource;
        public RemoteViewProvider(ConnectionContext context, object source)
        : base(context)
        {
            viewSource = source;
            if (viewSource != null)
            {
                HasSource = true;
            }
        }

        protected internal override void LoadViews()
        {
            // Views load once, because ViewNames stays set after the first call, even when the
            // result is empty.
            if (ViewNames != null)
            {
                return;
            }

            dispatcher = new MethodDispatcher(viewSource, 2);
            dispatcher.F(0, "listViews");
            dispatcher.F(1, "getView", typeof(string));
            object retValue;
            retValue = dispatcher.K(0);
            // Any result from K(0) other than a List<string> leaves the provider with no views
            // instead of failing.
            if (retValue is System.Collections.Generic.List<string>)
            {
                List<string> views;
                views = (List<string>)(retValue);
                ViewNames = views.ToArray();
                ViewQueries = new string[ViewNames.Length];
                int i;
                for (i = 0; i < ViewNames.Length; i++)
                {
                    object definition;
                    definition = dispatcher.K(1, ViewNames[i]);
                    // A null definition becomes an empty string. A definition of any other
                    // non-string type makes the cast throw InvalidCastException.
                    if (definition == null)
                    {
                        ViewQueries[i] = string.Empty;
                        continue;
                    }

                    ViewQueries[i] = (string)(definition);
                }

                ValidateViewNames();
            }
            else
            {
                ViewNames = new string[0];
                ViewQueries = new string[0];
            }
        }

        /// <summary>
        /// Always returns false, so CreateView, AlterView and DropView from the base report no
        /// update.
        /// </summary>
        protected internal override bool ExecuteViewCommand(int operation, string viewName, SelectStatement query)
        {
            return false;
        }
    }
}
