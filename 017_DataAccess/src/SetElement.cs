/*
 * Implements the rsb:set directive. It is constructed either from a script node, whose attributes
 * are parsed and checked when the script is built, or from plain strings by rsb:setm. Execute
 * delegates to the static ApplySet, which resolves the target item and writes the attribute value
 * from ResolveValue. ApplySet then adds a namespace and copies another item's contents, in that
 * order. Subclasses change only the element name used in errors and how the value is obtained.
 */
using System;

namespace DataAccess
{
    internal class SetElement : Directive
    {
        private ScriptExpression attrExpression;
        private ScriptExpression copyFromExpression;
        private ScriptExpression itemExpression;
        private ScriptExpression namespaceExpression;

        /// <summary>
        /// Null when the element is built through the string constructor, so the expressions and
        /// errors on that path carry no node.
        /// </summary>
        protected internal EvalContext Node;
        protected internal ScriptExpression ValueExpression;
        
        public SetElement(EvalContext node)
        {
            Node = node;
            string item = null, attr = null, value = null, ns = null, copyFrom = null;
            int count = 0;
            KeyEnumerator attributes = Node.Attributes.Enumerate();
            while (attributes.HasNext())
            {
                NameValuePair pair = (NameValuePair)attributes.Next();
                string key = pair.GetName(), text = pair.GetValue();
                if (key.Equals("item"))
                {
                    item = text;
                }
                else if (key.Equals("attr"))
                {
                    attr = text;
                }
                else if (key.Equals("value"))
                {
                    value = text;
                }
                else if (key.Equals("ns"))
                {
                    ns = text;
                }
                else if (key.Equals("copyfrom"))
                {
                    copyFrom = text;
                }
                else
                {
                    // ElementName is virtual, and its override runs even from this base
                    // constructor, so subclasses report their own element name here.
                    throw new ScriptException(ElementName(), "Unknown attribute \"" + key + "\".", Node);
                }
                count++;
            }
            this.Initialize(item, attr, value, ns, copyFrom);
        }

        /// <summary>
        /// Used by rsb:setm for each pair; Node is never assigned on this path.
        /// </summary>
        public SetElement(string item, string attr, string value, string ns, string copyFrom)
        {
            this.Initialize(item, attr, value, ns, copyFrom);
        }

        private void Initialize(string item, string attr, string value, string ns, string copyFrom)
        {
            if (item != null)
            {
                this.itemExpression = new ScriptExpression(item, Node);
            }
            if (attr != null)
            {
                attrExpression = new ScriptExpression(attr, Node);
            }
            if (value != null)
            {
                ValueExpression = new ScriptExpression(value, Node);
            }
            if (ns != null)
            {
                namespaceExpression = new ScriptExpression(ns, Node);
            }
            if (copyFrom != null)
            {
                this.copyFromExpression = new ScriptExpression(copyFrom, Node);
            }
            // Rules checked at build time: at least one of attr or item must be given, and
            // copyfrom is allowed only without attr. A copy therefore always targets the item
            // named by item.
            if (attrExpression == null && this.itemExpression == null)
            {
                throw new ScriptException(ElementName(), "The 'attr' or the 'item' parameter  must be specified.", Node);
            }
            if (this.copyFromExpression != null && attrExpression != null)
            {
                throw new ScriptException(ElementName(), "You cannot copy an item into an attribute.", Node);
            }
        }

        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(Node.LineNumber);
            ApplySet(this, context);
        }

        public static void ApplySet(SetElement element, ScriptContext context)
        {
            AttributeItem target = null;
            if (element.itemExpression != null)
            {
                // The named item is created if it does not exist; without item, the current item
                // is the target.
                target = context.GetOrCreateItem(element.itemExpression.Evaluate(context));
            }
            else
            {
                target = context.GetCurrentItem();
            }
            string attr = null;
            if (element.attrExpression != null)
            {
                attr = element.attrExpression.Evaluate(context);
            }
            if (attr != null)
            {
                // The value is resolved only when an attribute is set; with no attr nothing is
                // written.
                string value = element.ResolveValue(context);
                int dot = attr.IndexOf('.');
                // A dotted attr names its own item, so it may not be combined with item. By this
                // point, the item from item has already been fetched or created.
                if (element.itemExpression != null && dot != -1)
                {
                    throw new ScriptException(element.ElementName(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + element.itemExpression.Evaluate(context) + " and attr parameter specified is " + attr + ".", element.Node);
                }
                // Only the first dot splits. "order.total" sets total on item order, creating the
                // item if missing, and "a.b.c" sets attribute "b.c" on item a.
                if (dot != -1)
                {
                    AttributeItem owner = context.GetOrCreateItem(StringHelper.Substring(attr, 0, dot));
                    owner.SetAttribute(StringHelper.SubstringFrom(attr, dot + 1), value);
                }
                else
                {
                    target.SetAttribute(attr, value);
                }
            }
            // The namespace goes on the target from item or the current item, even when a dotted
            // attr wrote to another item.
            if (element.namespaceExpression != null)
            {
                NamespaceDeclaration declaration = new NamespaceDeclaration(element.namespaceExpression.Evaluate(context));
                if (declaration != null)
                {
                    target.AddNamespace(declaration.Prefix, declaration.Uri);
                }
                else
                {
                    throw new ScriptException(element.ElementName(), "Invalid namespace: " + element.namespaceExpression.Evaluate(context), element.Node);
                }
            }
            if (element.copyFromExpression != null)
            {
                // The source must already exist, unlike the target, which GetOrCreateItem
                // supplies.
                AttributeItem source = context.FindItem(element.copyFromExpression.Evaluate(context));
                if (source == null)
                {
                    throw new ScriptException(element.ElementName(), "The item " + element.copyFromExpression.Evaluate(context) + " does not exist.", element.Node);
                }
                target.CopyFrom(source, true);
            }
        }

        protected internal virtual string ElementName()
        {
            string name = "rsb:set";
            return name;
        }

        /// <summary>
        /// Without a value attribute, the value is whatever the child directives write. Output is
        /// redirected to a memory buffer while they run, and the bytes are decoded into a string.
        /// The previous output is restored in finally, so a throwing child does not leave the
        /// script writing into the buffer.
        /// </summary>
        protected internal virtual string ResolveValue(ScriptContext context)
        {
            string result = "";
            if (ValueExpression == null && Node != null)
            {
                IFileStream previousOutput = null;
                try
                {
                    MemoryFileStream buffer = new MemoryFileStream();
                    previousOutput = context.GetOutput();
                    context.SetOutput(buffer);
                    ResultCollection children = Node.GetChildren();
                    KeyEnumerator enumerator = children.Enumerate();
                    while (enumerator.HasNext())
                    {
                        EvalContext child = (EvalContext)enumerator.Next();
                        Directive directive = (Directive)child.Element;
                        if (directive != null)
                        {
                            directive.Execute(context);
                        }
                    }
                    result = ByteConverter.Decode(buffer.ToArray());
                }
                finally
                {
                    context.SetOutput(previousOutput);
                }
            }
            else if (ValueExpression != null)
            {
                result = ValueExpression.Evaluate(context);
            }
            string value = result;
            return value;
        }
    }
}
