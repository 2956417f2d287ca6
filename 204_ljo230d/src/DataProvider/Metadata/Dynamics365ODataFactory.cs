/*
 * Two commands that configure a request from a ConnectionSettings provider and then execute it.
 * ConnectionQuery prepares the request, applies its IsEnabled flag, writes the connection settings
 * and OData version, and runs. ResourceQuery also fixes the date format and an implicit
 * continue-on-error setting. It wraps execution so that HTTP status errors reporting a missing
 * resource are rethrown as ExecutionException, while every other status error propagates
 * unchanged.
 */
using System;

namespace DataProvider.Metadata {
    internal class ConnectionQuery : FilterCommandBase, ICommand {
        protected internal bool IsEnabled = true;
        public void Initialize(ExecutionContext context) {
        }

        protected internal void ConfigureQuery(ExecutionContext context, ConnectionSettings settingsProvider) 
        {
            base.PrepareRequest(context);
            SetEnabled(this.IsEnabled);
            this.useNativeFormat = false;
            settingsProvider.WriteSettings(context, this.settings);
            this.odataVersion = settingsProvider.GetOdataVersion(context);
            this.Run(context);
        }

        public string GetQueryPrefix() {
            string prefix = "";
            return prefix;
        }
    }

    internal class ResourceQuery : ExportBase, ICommand {
        protected internal bool IgnoreNotFound = true;
        public void Initialize(ExecutionContext context) {
        }

        /// <summary>
        /// Overridable; ExecuteSafely calls this method rather than the base one, so an override
        /// takes effect there.
        /// </summary>
        protected internal virtual void PrepareRequest(ExecutionContext context) {
            base.PrepareRequest(context);
        }

        protected internal void ExecuteSafely(ExecutionContext context, ConnectionSettings settingsProvider) 
        {
            PrepareRequest(context);
            SetEnabled(this.IgnoreNotFound);
            this.useNativeFormat = false;
            settingsProvider.WriteSettings(context, this.settings);
            SetDateFormat("yyyy-MM-dd'T'HH:mm:ssZ");
            this.odataVersion = settingsProvider.GetOdataVersion(context);
            this.settings.Set("ContinueOnErrorFormat", "Implicit");
            try 
            {
                base.Execute(context);
            } 
            catch (HttpStatusException statusException)
            {
                string message = StringUtil.GetMessage(statusException);
                // Matching is by substring on the message text, so either phrase anywhere in the
                // message triggers the conversion.
                if (message.Contains("Resource not found") || message.Contains("No resources were found"))
                {
                    throw new ExecutionException(message);
                }
                else
                {
                    // A bare throw rethrows the original HttpStatusException with its stack trace
                    // intact.
                    throw;
                }
            }
        }

        public string GetQueryPrefix() {
            string prefix = "";
            return prefix;
        }
    }
}
