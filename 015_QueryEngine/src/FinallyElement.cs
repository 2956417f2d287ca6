/*
 * Compiles and runs a finally block in the script tree. The constructor resolves the display name
 * and accepts the node only when its parent's base URI is matched by one of four keyword
 * descriptors. ApplyTo runs each child's ScriptElement in order between paired ctxt.V and ctxt.q
 * calls. WriteTo renders either the keyword alone or the keyword followed by every child's
 * representation.
 */
namespace QueryEngine
{
    /**
     * RSBScript finally code
     */
    internal sealed class FinallyElement : ScriptElement
    {

        private NavigatorNode node;


        private string displayName = null;

        /**
         * Constructor
         *@param  finallyNode    script node
         */
        public FinallyElement(NavigatorNode finallyNode)
            : base()
        {

            this.node = finallyNode;

            displayName = Definition.ResolveName(finallyNode);

            ElementFactory.Create(this.node.GetParent());

            // Compilation fails unless at least one of the four descriptors matches the parent's
            // base URI.
            if (!(CallOperation.CallKeyword.Matches(this.node.GetParent().GetBaseUri()) ||
                  ListElement.X.Matches(this.node.GetParent().GetBaseUri()) ||
                  ControlElement.doo.Matches(this.node.GetParent().GetBaseUri()) ||
                  RootElement.h.Matches(this.node.GetParent().GetBaseUri())))
            {

                throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " is not allowed as a child of " +
                                             this.node.GetParent().GetNamespaceUri() + ".", this.node);

            }
        }

        /**
         * Executes the RSBScript node
         *@param  ctxt               context
         *@exception  ConnectionException  execution error
         */
        public void ApplyTo(ExecutionContext ctxt){

            ctxt.wi(this.node.Ordinal);

            // Every ctxt.V(this) is matched by the ctxt.q(this) in finally, which runs on success
            // and on any exception, so the pairing holds even when a child fails.
            ctxt.V(this);
            try{
                NodeList childNodes = this.node.GetChildren();

                //process child nodes
                IValueHolder iter = childNodes.U();

                while (iter.YK())
                {

                    NavigatorNode child = (NavigatorNode)iter.Yg();
                    ScriptElement childElement = (ScriptElement)child.UserData;
                    // Children whose UserData is null are skipped. The others run in document
                    // order, and the first ConnectionException stops the remaining ones.
                    if (childElement != null)
                    {
                       childElement.ApplyTo(ctxt);
                    }
                }
            }
            catch (ConnectionException ex){

                // ctxt.k receives the element and exception first, then the bare throw rethrows
                // the same exception with its stack trace intact.
                ctxt.k(this, ex);
                throw;
            }
            finally
            {
                ctxt.q(this);
            }
        }

        /**
         * Returns the node's identity.
         *@return    node's identity
         */
        public string GetDisplayName()
        {
            return this.displayName;
        }

        /**
         * Generates the code representation of the element.
         *@param  tr      destination that stores the representation
         */
        public void WriteTo(ICodeWriter tr)
        {

            // Only a CodeWriter gets the children; any other ICodeWriter receives just the display
            // name through y.
            if (tr is CodeWriter)
            {

                WriteToCodeWriter((CodeWriter)tr);

                return;
            }

            tr.y(this.GetDisplayName());

        }

        /**
         * Generates the code representation of the element and its children.
         *@param  consumer  destination that stores the representation
         */
        private void WriteToCodeWriter(CodeWriter consumer)
        {


            // The keyword is written before the children, and each child's WriteTo gets the same
            // consumer, so nested elements recurse into it in document order.
            consumer.d(this.GetDisplayName()).k();



            NodeList childNodes = this.node.GetChildren();


            //process child nodes
            IValueHolder iter = childNodes.U();

            while (iter.YK())
            {

                NavigatorNode child = (NavigatorNode)iter.Yg();

                ScriptElement childElement = (ScriptElement)child.UserData;
                if (childElement != null)
                {
                   childElement.WriteTo(consumer);
                }
            }
        }

        /// <summary>
        /// This is a static field initializer, so Definition is assigned before the constructor's
        /// ResolveName call.
        /// </summary>
        internal static KeywordDescriptor Definition = new KeywordDescriptor("finally",
                           "rsb:finally",
                           "api:finally",
                           "arc:finally");
    }
}
