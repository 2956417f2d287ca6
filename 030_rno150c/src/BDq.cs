/*
 * Runs its child statements when a value matches a pattern, and otherwise runs an attached else
 * branch. The comparison is exact, uses BXu.I for glob, or uses a .NET Regex. The constructor
 * requires value and pattern, accepts an optional type, and rejects any type other than exact,
 * glob or regex, so bad configuration fails when the statement is built. The else branch arrives
 * through fP, which BDC.w calls when a Bun is built on a node whose G() holds this statement.
 */
using System;
using System.Text.RegularExpressions;

namespace rno150c
{
    internal sealed class BDq : BiF, Bie
    {
        private const int MatchExact = 0;
        private const int MatchGlob = 1;
        private const int MatchRegex = 2;

        private BiF elseBranch;
        private BCu node;
        private Bug pattern;
        private Regex regex;
        private Bug value;
        private int matchMode = MatchExact;
        private string matchType = "exact";

        public BDq(BCu o)
        {
            node = o;
            Bvo attributes = node.s.V();
            while (attributes.fP())
            {
                BCY attribute = (BCY)attributes.fT();
                string name = attribute.U();
                string text = attribute.O();
                if (BAB.l(name, "pattern"))
                {
                    pattern = new Bug(text, node);
                }
                else if (BAB.l(name, "type"))
                {
                    matchType = text;
                }
                else if (BAB.l(name, "value"))
                {
                    value = new Bug(text, node);
                }
                else
                {
                    throw new BYv("rsb:match", "Unknown attribute " + name + ".", node);
                }
            }
            if (!(value != null && pattern != null))
            {
                throw new BYv("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match.", node);
            }
            if (matchType.Equals("exact"))
            {
                matchMode = MatchExact;
            }
            else if (matchType.Equals("glob"))
            {
                matchMode = MatchGlob;
            }
            else if (matchType.Equals("regex"))
            {
                matchMode = MatchRegex;
            }
            else
            {
                throw new BYv("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
            }
        }

        public void fE(BDi context)
        {
            context.F();
            context.ms(node.W);
            bool matched = false;
            string text = value.p(context);
            string patternText = pattern.p(context);
            switch (matchMode)
            {
                case MatchExact:
                    // string.Equals compares ordinally and is case-sensitive, so Abc does not
                    // match abc.
                    if (patternText.Equals(text))
                    {
                        matched = true;
                    }
                    break;
                case MatchGlob:
                    if (BXu.I(text, patternText))
                    {
                        matched = true;
                    }
                    break;
                case MatchRegex:
                    // The compiled Regex is kept across runs and rebuilt only when none exists yet
                    // or pattern.F() returns true. An unanchored pattern can match anywhere in the
                    // text, so pattern b matches abc.
                    if (regex == null || pattern.F())
                    {
                        regex = new Regex(patternText);
                    }
                    if (regex.Match(text).Success)
                    {
                        matched = true;
                    }
                    break;
            }
            if (matched)
            {
                BvD children = node.A();
                Bvo iterator = children.V();
                while (iterator.fP())
                {
                    BCu child = (BCu)iterator.fT();
                    BiF statement = (BiF)child.u;
                    if (statement != null)
                    {
                        statement.fE(context);
                    }
                }
            }
            else if (elseBranch != null)
            {
                elseBranch.fE(context);
            }
        }

        public void fP(BCu child)
        {
            // Only a Bun child is taken, after node.S(child) is called. A second else replaces the
            // first, and any other child is ignored.
            if (child.u is Bun)
            {
                node.S(child);
                elseBranch = (Bun)child.u;
            }
        }
    }
}
