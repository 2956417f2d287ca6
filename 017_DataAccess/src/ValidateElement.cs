/*
 * Checks that a required item exists, or that an attribute on an item is non-empty, and throws a
 * ScriptException when it is not. Attribute keys are matched case-insensitively, some by prefix,
 * and item or attr must be given. At run time the item comes from item, a dotted attr, or the
 * input item. The error code and message default to rsb:validate and a generated text unless code
 * or message attributes replace them.
 */
using System;

namespace DataAccess
{
    internal sealed class ValidateElement : Directive
    {
        protected internal EvalContext Node;
        protected internal ScriptExpression ItemExpression = null;
        protected internal ScriptExpression AttrExpression = null;
        protected internal ScriptExpression CodeExpression = null;
        protected internal ScriptExpression MessageExpression = null;

        public ValidateElement(EvalContext node)
        {
            Node = node;
            KeyEnumerator attributes = Node.Attributes.Enumerate();
            while (attributes.HasNext())
            {
                NameValuePair pair = (NameValuePair)attributes.Next();
                string key = pair.GetName(), value = pair.GetValue();
                // Keys are lowercased first, so "Item" or "ATTRIBUTE" are accepted; attr, desc and
                // mes match as prefixes.
                key = key.ToLower();
                if (key.Equals("item"))
                {
                    ItemExpression = new ScriptExpression(value, Node);
                }
                else if (key.StartsWith("attr"))
                {
                    AttrExpression = new ScriptExpression(value, Node);
                }
                else if (key.Equals("code"))
                {
                    this.CodeExpression = new ScriptExpression(value, Node);
                }
                else if (key.StartsWith("desc") || key.StartsWith("mes"))
                {
                    MessageExpression = new ScriptExpression(value, Node);
                }
                else
                {
                    throw new ScriptException("rsb:validate", "Unknown attribute " + key + ".", Node);
                }
            }
            if (AttrExpression == null && ItemExpression == null)
            {
                throw new ScriptException("rsb:validate", "Attribute 'item' or 'attr' must be specified for rsb:validate.", Node);
            }
        }
        
        public void Execute(ScriptContext context)
        {
            context.CheckState();
            context.SetLine(Node.LineNumber);
            bool valid = true;
            string attr = "";
            string itemName = "";
            AttributeItem item = null;
            if (ItemExpression != null)
            {
                itemName = ItemExpression.Evaluate(context);
                item = context.GetItem(itemName);
            }
            // A dotted attr overrides item; an undotted attr uses the item from item, or the input
            // item when item is absent. For example, attr="customer.email" checks email on item
            // customer.
            if (AttrExpression != null)
            {
                attr = AttrExpression.Evaluate(context);
                int dot = 0;
                if ((dot = attr.IndexOf('.')) >= 0)
                {
                    itemName = StringHelper.Substring(attr, 0, dot);
                    item = context.GetItem(itemName);
                    attr = StringHelper.SubstringFrom(attr, dot + 1);
                }
                else if (ItemExpression == null)
                {
                    item = context.GetInputItem();
                }
            }
            if (valid && item == null)
            {
                valid = false;
            }
            // When there is an attribute to check, it needs at least one value, and GetAttribute
            // must return a non-empty one. Without an attribute, the item's existence is enough.
            if (valid && !PathHelper.IsEmpty(attr))
            {
                if (valid && item.GetValueCount(attr) <= 0)
                {
                    valid = false;
                }
                if (valid)
                {
                    valid = !PathHelper.IsEmpty(item.GetAttribute(attr));
                }
            }
            if (!valid)
            {
                string code = "rsb:validate";
                if (this.CodeExpression != null)
                {
                    code = this.CodeExpression.Evaluate(context);
                }
                // The default message names the attribute, or the item when no attribute applies.
                // A missing customer.email gives "The email setting is required.", and a missing
                // item order gives "The order setting is required.". A message attribute replaces
                // the text entirely.
                string message = "The ";
                if (PathHelper.IsEmpty(attr))
                {
                    message = message + itemName;
                }
                else
                {
                    message = message + attr;
                }
                message = message + " setting is required.";
                if (MessageExpression != null)
                {
                    message = MessageExpression.Evaluate(context);
                }
                throw new ScriptException(code, message, Node);
            }
        }
    }
}
