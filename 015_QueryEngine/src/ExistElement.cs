/*
 * Compiles an exist keyword node into an IfRule with the fixed operator notnull. The constructor
 * copies attr, item and action from the node's attributes into inherited fields. It throws
 * RuleCompileException for an unknown attribute or when neither attr nor item is given.
 */
using System;

namespace QueryEngine
{
    /**
     * RSBScript exists code
     */
    internal sealed class ExistElement : IfRule
    {
        internal static KeywordDescriptor Definition;

        //the string form of the exists keyword
        private string displayName = null;

        /**
         * Constructor
         *@param  existsNode    RSBScript node
         */
        public ExistElement(NavigatorNode existsNode)
            : base()
        {

            this.element = existsNode;

            displayName = Definition.ResolveName(existsNode);

            this.elseBranch = null;


            IValueHolder vec = element.Attributes.U();

            // There is no value or case branch here, so either name is reported as unknown. A
            // repeated attribute keeps its last value.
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
                else
                {

                    throw new RuleCompileException(displayName, "Unknown attribute " + name + ".", this.element);

                }
            }

            this.operatorName = "notnull";

            // A node with only item, or only attr, passes; the check fails just when both are
            // null.
            if (attrSelector == null && itemSelector == null)
            {

                throw new RuleCompileException(displayName, "Attribute 'attr' must be specified for " + displayName + ".", this.element);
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

        static ExistElement()
        {
            // Runs before the first ExistElement is built, so Definition is ready when the
            // constructor calls ResolveName.
            Definition = new KeywordDescriptor("exist", "rsb:exist", "api:exist", "arc:exist", "exists", "notnull");
        }
    }
}
