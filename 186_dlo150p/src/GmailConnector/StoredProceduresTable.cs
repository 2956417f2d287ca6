/*
 * Runs a named stored procedure. Execute copies the request inputs into one AttributeRow and picks
 * a handler from the Operation input. It then calls ConnectionSetup.m, the MapRequestAttributes
 * hook and GC with the handler, the parameters and itself. ProcessResults applies
 * MapResponseAttributes to a result row and then calls Connection.tf. Both hooks are empty here,
 * so subclasses such as OAuthTable can rename inputs and outputs without changing the dispatch.
 */
using System;
using System.Web;

namespace GmailConnector
{
    internal class StoredProceduresTable : IOperation, IOperationProvider
    {
        protected internal IRequestContext Connection;
        protected internal string OperationName;
        protected internal IOperation Handler;

        public string DescribeOperation()
        {
            DescriptionBuilder desc = new DescriptionBuilder();
            desc.Dt("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
            desc.Dt("<input name='*'               desc='Inputs may vary for various operations.' />");
            desc.Dt("<output name='id'             desc='Id of the returned entity.' />");
            desc.Dt("<output name='*'              desc='Entities may be returned with many values.' />");
            desc.Dt("</rsb:info>");

            string ret = desc.ToString();
            return ret;
        }

        public void Execute(IRequestContext slf) {
            OperationName = "";
            Connection = slf;

            AttributeRow prms = slf.tR();
            prms.CopyFrom(slf.lA());

            OperationName = slf.tE("Operation");
            // The operation name chooses the handler. An unmapped name throws before
            // ConnectionSetup.m, so setup never runs for it.
            if(StringHelper.V(OperationName, "gmailadoMailboxes")) {
                this.Handler = new GmailMailboxesConnector();
            } else if (StringHelper.V(OperationName, "googleAuth")) {
                this.Handler = new GoogleAuthHandler();
            } else if (StringHelper.V(OperationName, "googleGetUserAuthorizationURL")) {
                this.Handler = new AuthorizationUrlHandler();
            } else if (StringHelper.V(OperationName, "gmailMailGetPart")) {
                this.Handler = new GetMessagePart();
            } else if (StringHelper.V(OperationName, "gmailMailDisconnect")) {
                this.Handler = new DisconnectOperation();
            } else {
                throw GmailErrorMessages.CreateException("AdoStoredProcedures", "The operation {0} has not been mapped.", OperationName);
            }
            ConnectionSetup.m(slf, prms);
            // The hook runs after ConnectionSetup.m and just before GC, so its changes are the
            // last ones made to prms before the handler receives it.
            this.MapRequestAttributes( prms );
            slf.GC(this.Handler, prms, this);
        }

        /// <summary>
        /// Reads Connection, which Execute sets, so Execute must run first on the same instance.
        /// </summary>
        public void ProcessResults(AttributeRow sprms) {
            this.MapResponseAttributes( sprms );
        	Connection.tf();
        }

        /// <summary>
        /// Both hooks do nothing by default, so this class passes inputs and outputs through
        /// unchanged.
        /// </summary>
        protected internal virtual void MapResponseAttributes (AttributeRow sprms)
        {
        }

        protected internal virtual void MapRequestAttributes (AttributeRow prms)
        {
        }
    }
}
