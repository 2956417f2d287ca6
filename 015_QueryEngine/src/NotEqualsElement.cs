/*
 * Compiles a notequals keyword node into an IfRule. Attributes fill the inherited attr, value and
 * item selectors and action. The case attribute chooses between the notequals and
 * notequalsignorecase operators, and both attr and value must be present.
 */
using System;

namespace QueryEngine
{
    /**
     * RSBScript not equal code
     */
    internal sealed class NotEqualsElement : IfRule
    {
        internal static KeywordDescriptor Definition;

        //the string form of the not equals keyword
        private string displayName = null;

        /**
         * Constructor
         *@param  notEqualsNode    RSBScript node
         */
        public NotEqualsElement(NavigatorNode notEqualsNode)
            : base()
        {

            base.element = notEqualsNode;

            // Definition is assigned in the static constructor, which the runtime runs before this
            // constructor, so ResolveName always has a descriptor.
            displayName = Definition.ResolveName(notEqualsNode);

            this.elseBranch = null;

            string ignore = null;

            IValueHolder vec = base.element.Attributes.U();

            // Each recognized name only assigns, so a repeated attribute keeps its last value. An
            // unrecognized one throws immediately, even if attr or value would also be missing.
            while (vec.YK())
            {

                QualifiedAttribute attrNode = (QualifiedAttribute)vec.Yg();

                string name = attrNode.GetLocalName();
                string value = attrNode.GetValue();

                if (TextUtil.e(name, "attr"))
                {
                    attrSelector = new AttributeValue(value, base.element);
                }

                else if (TextUtil.e(name, "value"))
                {
                    valueSelector = new AttributeValue(value, base.element);
                }
                else if (TextUtil.e(name, "item"))
                {
                    itemSelector = new AttributeValue(value, base.element);
                }
                else if (TextUtil.e(name, "action"))
                {
                    action = value;

                }
                else if (TextUtil.e(name, "case"))
                {
                    ignore = value;
                }
                else
                {

                    throw new RuleCompileException(displayName, "Unknown attribute " + name + ".", base.element);

                }
            }

            this.operatorName = "notequals";

            // A null or unmatched case leaves notequals; for example, case="insensitive" yields
            // notequalsignorecase.
            if (ignore != null && (TextUtil.e(ignore, "ignore") || TextUtil.e(ignore, "insensitive")))
            {

                this.operatorName = "notequalsignorecase";
            }

            // This runs after the whole loop, so the message appears only when every attribute was
            // recognized. item and action are optional.
            if (attrSelector == null || valueSelector == null)
            {

                throw new RuleCompileException(displayName, "Attribute 'attr' and 'value' must be specified for " + displayName + ".", base.element);
            }
        }

        /**
         *  Returns the keyword of this element.
         *@return    element's keyword
         */
        public override string GetDisplayName()
        {

            return this.displayName;
        }

        static NotEqualsElement()
        {
            // notequal is listed beside the prefixed forms among the aliases passed to
            // KeywordDescriptor.
            Definition = new KeywordDescriptor("notequals", "rsb:notequals", "api:notequals",
                "arc:notequals", "notequal");
        }
    }
}
