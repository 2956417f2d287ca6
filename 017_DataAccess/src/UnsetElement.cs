/*
 * Removes an attribute, a whole item or a namespace declaration from script state. Attributes are
 * read when the script is built. Execute resolves the target item, removes the namespace first,
 * then either the attribute or the item. Nothing is created, so when the target item does not
 * exist, every removal is skipped silently.
 */
namespace DataAccess
{
    internal sealed class UnsetElement : Directive
    {
        private ScriptExpression attrExpression;
        /// <summary>
        /// AttributeName and Target hold the outcome of the latest Execute; Target is recomputed on
        /// each run.
        /// </summary>
        internal string AttributeName;
        private ScriptExpression itemExpression;
        private EvalContext node;
        private ScriptExpression namespaceExpression;
        internal AttributeItem Target = null;

        public UnsetElement(EvalContext node)
        {
            this.node = node;
            int count = 0;
            KeyEnumerator attributes = this.node.Attributes.Enumerate();
            while (attributes.HasNext())
            {
                NameValuePair pair = (NameValuePair)attributes.Next();
                string key = pair.GetName(), value = pair.GetValue();
                if (StringHelper.AreEqual(key, "item"))
                {
                    this.itemExpression = new ScriptExpression(value, this.node);
                }
                else if (StringHelper.AreEqual(key, "attr"))
                {
                    attrExpression = new ScriptExpression(value, this.node);
                }
                else if (StringHelper.AreEqual(key, "ns"))
                {
                    this.namespaceExpression = new ScriptExpression(value, this.node);
                }
                else
                {
                    throw new ScriptException("rsb:unset", "Unknown attribute \"" + key + "\".", this.node);
                }
                count++;
            }
        }
        
        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(node.LineNumber);
            if (this.itemExpression != null)
            {
                // GetItem rather than GetOrCreateItem, so a missing item leaves Target null.
                Target = context.GetItem(this.itemExpression.Evaluate(context));
            }
            else
            {
                Target = context.GetCurrentItem();
            }
            if (attrExpression != null)
            {
                AttributeName = attrExpression.Evaluate(context);
                int dot = 0;
                // A dotted attr overrides item: "order.total" targets attribute total on item
                // order.
                if ((dot = AttributeName.IndexOf('.')) != -1)
                {
                    Target = context.GetItem(StringHelper.Substring(AttributeName, 0, dot));
                    AttributeName = StringHelper.SubstringFrom(AttributeName, dot + 1);
                }
            }
            if (this.namespaceExpression != null)
            {
                NamespaceDeclaration declaration = new NamespaceDeclaration(this.namespaceExpression.Evaluate(context));
                if (declaration != null)
                {
                    // The namespace is removed before the attribute or item, and only when Target exists.
                    if (Target != null)
                    {
                        Target.RemoveNamespace(declaration.Prefix, declaration.Uri);
                    }
                }
                else
                {
                    throw new ScriptException("rsb:unset", "Invalid namespace declaration: " + this.namespaceExpression.Evaluate(context), node);
                }
            }
            if (Target != null)
            {
                // An attribute name takes precedence: with both item and attr, only the attribute
                // is removed. The item itself is removed only when no attr was given.
                if (AttributeName != null)
                {
                    Target.RemoveAttribute(AttributeName);
                }
                else if (this.itemExpression != null)
                {
                    // Items whose names begin with an underscore cannot be removed, though their
                    // attributes can.
                    if (this.itemExpression.Evaluate(context).StartsWith("_"))
                    {
                        throw new ScriptException("rsb:unset", "You cannot delete an item whose name start with _ :" + this.itemExpression.Evaluate(context), node);
                    }
                    context.RemoveItem(this.itemExpression.Evaluate(context));
                }
            }
        }
    }
}
