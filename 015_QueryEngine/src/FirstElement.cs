using System;

namespace QueryEngine
{
    /**
     * RSBScript first code
     */
    internal sealed class FirstElement : ScriptElement
    {

        private NavigatorNode  node;


        /**
         * String form of the first keyword.
         */
        private string displayName = null;

        /**
         * Constructor
         *@param  firstNode    script node
         */
        public FirstElement(NavigatorNode firstNode)
            : base()
        {

            this.node = firstNode;

            displayName = Definition.ResolveName(firstNode);


            ElementFactory.Create(this.node.GetParent());

            //check if the element has a valid parent node
            if (!((this.node.GetParent().UserData is CallOperation) ||
                    (this.node.GetParent().UserData is EnumElement)))
            {


                throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " can only be within " + KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "call") +
                                         " or " + KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "enum") + ".", this.node);

            }

            if ((firstNode.Attributes != null) && (firstNode.Attributes.n() != 0))
            {


                throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " should not have any attributes.", this.node);

            }
        }

        /**
         * Executes the RSBScript node
         *@param  ctxt               context
         *@exception  ConnectionException  execution error
         */
        public void ApplyTo(ExecutionContext ctxt)
        {

            ctxt.wi(this.node.Ordinal);

            ctxt.V(this);

            try
            {
                NodeList childNodes = this.node.GetChildren();

                //process child nodes
                IValueHolder iter = childNodes.U();

                while (iter.YK())
                {

                    NavigatorNode child = (NavigatorNode)iter.Yg();
                    ScriptElement childElement = (ScriptElement)child.UserData;

                    if (childElement != null)
                    {
                        childElement.ApplyTo(ctxt);
                    }
                }

            }
            catch (ConnectionException ex)
            {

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

        internal static KeywordDescriptor Definition = new KeywordDescriptor("first",
                           "rsb:first",
                           "api:first",
                           "arc:first");
    }
}
