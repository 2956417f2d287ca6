/*
 * Implements rsb:match, which evaluates a value and a pattern on each run and compares them in one
 * of three ways chosen by the type attribute. If they match, the element's child keywords run in
 * order; otherwise the attached else block runs, if there is one. The else block is attached
 * through the SrD callback that SHS.S makes after building each child.
 */
using System;

namespace dyo150f
{
    internal sealed class SHb : Srr, SrD
    {
        private Srr elseBlock;

        private SFv element;

        private SPw patternExpression;

        private System.Text.RegularExpressions.Regex regex;

        private SPw valueExpression;

        /// <summary>
        /// 0 = exact, 1 = glob, 2 = regex; derived from typeName in the constructor.
        /// </summary>
        private int matchType = 0;

        private string typeName = "exact";

        public SHb(SFv node)
        {
            this.element = node;
            elseBlock = null;

            Sue attributes = this.element.X.B();
            while (attributes.qf())
            {
                SFA attribute = (SFA) attributes.qV();
                string name = attribute.K();
                string value = attribute.E();

                if (Sun.R(name, "pattern"))
                {
                    patternExpression = new SPw(value, this.element);
                }
                else if (Sun.R(name, "type"))
                {
                    typeName = value;
                }
                else if (Sun.R(name, "value"))
                {
                    valueExpression = new SPw(value, this.element);
                }
                else
                {
                    throw new SrY("rsb:match", "Unknown attribute " + name + ".", this.element);
                }
            }

            if (valueExpression == null || patternExpression == null)
            {
                throw new SrY("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match.", this.element);
            }

            // Case-sensitive, so "Regex" is rejected; a missing type attribute keeps "exact".
            if (typeName.Equals("exact"))
            {
                matchType = 0;
            }
            else if (typeName.Equals("glob"))
            {
                matchType = 1;
            }
            else if (typeName.Equals("regex"))
            {
                matchType = 2;
            }
            else
            {
                throw new SrY("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", this.element);
            }
        }

        public void qI(SiM context)
        {
            context.R();
            context.id(this.element.cho);

            bool matched = false;
            string value = valueExpression.H(context);
            string pattern = patternExpression.H(context);

            switch (matchType)
            {
                case 0:
                    {
                        // Ordinal, case-sensitive comparison of the two strings.
                        if (pattern.Equals(value))
                        {
                            matched = true;
                        }

                        break;
                    }
                case 1:
                    {
                        if (Scv.i(value, pattern))
                        {
                            matched = true;
                        }

                        break;
                    }
                case 2:
                    {
                        // The compiled Regex is cached across runs and rebuilt only when none
                        // exists yet or when the pattern expression's C() reports true.
                        if (regex == null || patternExpression.C())
                        {
                            regex = new System.Text.RegularExpressions.Regex(pattern);
                        }

                        // Regex.Match succeeds on a match anywhere in the value, so pattern "ab"
                        // matches "xaby" unless the pattern is anchored.
                        System.Text.RegularExpressions.Match result = regex.Match(value);
                        if (result.Success)
                        {
                            matched = true;
                        }

                        break;
                    }
            }

            if (matched)
            {
                // Children whose chr is null are skipped.
                SbO children = this.element.v();
                Sue iterator = children.B();
                while (iterator.qf())
                {
                    SFv child = (SFv) iterator.qV();
                    Srr keyword = (Srr) child.chr;
                    if (keyword != null)
                    {
                        keyword.qI(context);
                    }
                }
            }
            else if (elseBlock != null)
            {
                elseBlock.qI(context);
            }
        }

        /// <summary>
        /// Only SPg (else) children are attached; any other child node is ignored here.
        /// </summary>
        public void qm(SFv node)
        {
            if (node.chr is SPg)
            {
                this.element.F(node);
                elseBlock = (SPg) node.chr;
            }
        }
    }
}
