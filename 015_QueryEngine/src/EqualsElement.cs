/*
 * Compiles an equals keyword node into an IfRule. The constructor reads the node's attributes into
 * the inherited selectors and action, and takes the operator name from the case attribute. It
 * rejects the node unless both attr and value are present. The keyword aliases live in the static
 * Definition, which the constructor needs to resolve the display name.
 */
using System;

namespace QueryEngine
{
    /**
     * RSBScript equals code
     */
    internal sealed class EqualsElement : IfRule
    {
        internal static KeywordDescriptor Definition;

        //the string form of the equals keyword
        private string displayName = null;

        /**
         * Constructor
         *@param  equalsNode    RSBScript node
         */
        public EqualsElement(NavigatorNode equalsNode)
            : base()
        {

            this.element = equalsNode;

            // Definition is assigned by the static constructor, which the runtime runs before this
            // instance constructor, so ResolveName always has a descriptor here.
            displayName = Definition.ResolveName(equalsNode);

            this.elseBranch = null;

            string ignore = null;

            IValueHolder vec = element.Attributes.U();

            // A repeated attribute overwrites the earlier one, since each branch only assigns. Any
            // name not listed throws at once, before the required-attribute check below runs.
            while (vec.YK())
            {

                QualifiedAttribute attrNode = (QualifiedAttribute)vec.Yg();

                string name = attrNode.GetLocalName();
                string value = attrNode.GetValue();

                if (TextUtil.e(name, "attr"))
                {
                    attrSelector = new AttributeValue(value, this.element);
                }
                else if (TextUtil.e(name, "action"))
                {
                    action = value;

                }
                else if (TextUtil.e(name, "item"))
                {
                    itemSelector = new AttributeValue(value, this.element);
                }
                else if (TextUtil.e(name, "value"))
                {
                    valueSelector = new AttributeValue(value, this.element);
                }
                else if (TextUtil.e(name, "case"))
                {
                    ignore = value;
                }
                else
                {

                    throw new RuleCompileException(displayName, "Unknown attribute " + name + ".", this.element);

                }
            }

            this.operatorName = "equals";

            // Only case values matched by TextUtil.e against ignore or insensitive switch the
            // operator. For example, case="ignore" gives equalsignorecase, while a missing or
            // other case value keeps equals.
            if (ignore != null && (TextUtil.e(ignore, "ignore") || TextUtil.e(ignore, "insensitive")))
            {

                this.operatorName = "equalsignorecase";
            }

            // item and action stay optional, but attr and value are both required.
            if (this.attrSelector == null || this.valueSelector == null)
            {

                throw new RuleCompileException(displayName, "Attribute 'attr' and 'value' must be specified for " + displayName + ".", this.element);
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

        static EqualsElement()
        {
            Definition = new KeywordDescriptor("equals", "rsb:equals", "api:equals", "arc:equals", "equal");
        }
    }
}
