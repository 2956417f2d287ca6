/*
 * Runs without a request. SetStatement configures the endpoint, runs the PrepareRequest hook
 * (empty here) and writes an empty result to the node. InitializeServices is overridden as empty,
 * so none of the base endpoint's connectors or error paths are set up.
 */
using System.Windows.Forms;

namespace QueryEngine
{
    internal abstract class ReadOperation : EndpointBase, IStatementBuilder
    {
        #region INonQueryProcessor Members

        public virtual void SetStatement(IDocumentNode node)
        {
            Configure(node);

            PrepareRequest();

            ConnectionHelper.WriteEmptyResult(node, new AliasMap<string, IEntryCollection>(), new object());
        }

        #endregion

        public override void InitializeServices()
        {
        }

        /// <summary>
        /// You can override this function
        /// </summary>
        public virtual void PrepareRequest()
        {
        }

        public string GetStatement()
        {
            string strReturn = "";

            return strReturn;
        }

        protected ReadOperation()
        {
        }
    }
}
