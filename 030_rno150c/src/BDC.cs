/*
 * Turns a parsed node into its statement object by reading the node's keyword and choosing the
 * matching BiF class from a fixed chain of comparisons. The static method w is the only entry
 * point. It refuses a node whose R() value lacks the rsb: prefix, and it throws BYv with the
 * rsb:parse code for any keyword it does not know. A node that already holds a statement in u is
 * skipped, so each node's statement is built only once. After building, the statement is stored on
 * the node, and if node.G().u is a Bie, that object receives the node through its fP method.
 */
using System;

namespace rno150c
{
    internal sealed class BDC
    {
        public static BiF w(BCu node)
        {
            BiF statement = null;
            string keyword = node.w();
            // Returning null here lets callers that only need the side effect build a node's
            // statement safely. BDX, for example, calls w on node.G() and ignores the result, and
            // this check keeps it from creating a second statement for that node.
            if (node.u != null)
            {
                return null;
            }
            // The prefix test uses node.R(), while the comparisons below use node.w(). A node
            // whose R() value lacks rsb: fails here before any keyword is examined.
            if (!node.R().StartsWith("rsb:"))
            {
                throw new BYv("rsb:parse", "Could not recognize the keyword '" + node.R() + "'. Please verify the keyword name.", node);
            }
            // The comparisons run from top to bottom and the first match wins. Each branch passes
            // the same node to its constructor, and constructors such as BDX, BDp and BDq throw
            // BYv themselves when the node's attributes are wrong.
            if (BAB.l(keyword, "info"))
            {
                statement = new BDg(node);
            }
            else if (BAB.l(keyword, "set"))
            {
                statement = new BmX(node);
            }
            else if (BAB.l(keyword, "setc"))
            {
                statement = new BmS(node);
            }
            else if (BAB.l(keyword, "setm"))
            {
                statement = new BmF(node);
            }
            else if (BAB.l(keyword, "call"))
            {
                statement = new Biw(node);
            }
            else if (BAB.l(keyword, "check"))
            {
                statement = new Buq(node);
            }
            else if (BAB.l(keyword, "enum"))
            {
                statement = new BuY(node);
            }
            else if (BAB.l(keyword, "first"))
            {
                statement = new BuC(node);
            }
            else if (BAB.l(keyword, "last"))
            {
                statement = new BDX(node);
            }
            else if (BAB.l(keyword, "unset"))
            {
                statement = new Bmp(node);
            }
            else if (BAB.l(keyword, "restrict"))
            {
                statement = new Bmm(node);
            }
            else if (BAB.l(keyword, "include"))
            {
                statement = new Buz(node);
            }
            else if (BAB.l(keyword, "includec"))
            {
                statement = new Buw(node);
            }
            else if (BAB.l(keyword, "map"))
            {
                statement = new BDp(node);
            }
            else if (BAB.l(keyword, "cache"))
            {
                statement = new Bik(node);
            }
            else if (BAB.l(keyword, "select") || BAB.l(keyword, "switch"))
            {
                // Several keywords share one class. Both select and switch build BmC, and the
                // equal, exist, notexist and notequal groups also accept plural forms and, for the
                // exist groups, notnull or null.
                statement = new BmC(node);
            }
            else if (BAB.l(keyword, "case"))
            {
                statement = new BmA(node);
            }
            else if (BAB.l(keyword, "render"))
            {
                statement = new Bmu(node);
            }
            else if (BAB.l(keyword, "else"))
            {
                statement = new Bun(node);
            }
            else if (BAB.l(keyword, "equal") || BAB.l(keyword, "equals"))
            {
                statement = new BuR(node);
            }
            else if (BAB.l(keyword, "exist") || BAB.l(keyword, "exists") || BAB.l(keyword, "notnull"))
            {
                statement = new Buj(node);
            }
            else if (BAB.l(keyword, "notexist") || BAB.l(keyword, "notexists") || BAB.l(keyword, "null"))
            {
                statement = new Buh(node);
            }
            else if (BAB.l(keyword, "notequal") || BAB.l(keyword, "notequals"))
            {
                statement = new Buk(node);
            }
            else if (BAB.l(keyword, "if"))
            {
                statement = new Bup(node);
            }
            else if (BAB.l(keyword, "throw"))
            {
                statement = new BmL(node);
            }
            else if (BAB.l(keyword, "finally"))
            {
                statement = new Buo(node);
            }
            else if (BAB.l(keyword, "pipe"))
            {
                statement = new Bmn(node);
            }
            else if (BAB.l(keyword, "try"))
            {
                statement = new Bmt(node);
            }
            else if (BAB.l(keyword, "print"))
            {
                statement = new Bmg(node);
            }
            else if (BAB.l(keyword, "catch"))
            {
                statement = new Biz(node);
            }
            else if (BAB.l(keyword, "break"))
            {
                statement = new BiL(node);
            }
            else if (BAB.l(keyword, "push"))
            {
                // The push keyword is split on its attributes. If any attribute name, once
                // lower-cased, starts with op, the node becomes a Biw with j(true) applied, which
                // is the same class used for call. Otherwise it becomes a BmY. For example, an
                // attribute named Operation lower-cases to operation and selects Biw.
                bool hasOperation = false;
                Bvo attributes = node.s.V();
                while (attributes.fP())
                {
                    BCY attribute = (BCY)attributes.fT();
                    string attributeName = attribute.U();
                    if (attributeName.ToLower().StartsWith("op"))
                    {
                        hasOperation = true;
                        // One matching attribute is enough to decide, so the scan stops at the
                        // first one.
                        break;
                    }
                }
                if (hasOperation)
                {
                    Biw call = new Biw(node);
                    call.j(true);
                    statement = call;
                }
                else
                {
                    statement = new BmY(node);
                }
            }
            else if (BAB.l(keyword, "match"))
            {
                statement = new BDq(node);
            }
            else if (BAB.l(keyword, "continue"))
            {
                statement = new BYu(node);
            }
            else if (BAB.l(keyword, "default"))
            {
                statement = new Bmo(node);
            }
            else if (BAB.l(keyword, "script"))
            {
                statement = new BYn(node);
            }
            else if (BAB.l(keyword, "connector"))
            {
                statement = new BYB(node);
            }
            else if (BAB.l(keyword, "import"))
            {
                statement = new Bue(node);
            }
            else if (BAB.l(keyword, "validate") || BAB.l(keyword, "assert"))
            {
                statement = new Bmq(node);
            }
            else
            {
                // A name that passed the rsb: prefix test but matches none of the keywords above
                // ends up here.
                throw new BYv("rsb:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", node);
            }
            // The statement is stored before the node.G() check so that the Bie receiver can read
            // child.u. BDq.fP depends on this, because it looks at child.u to recognise a Bun else
            // branch.
            node.u = statement;
            // When node.G() is null, or its u is null or not a Bie, nothing is attached and the
            // statement is simply returned.
            if (node.G() != null && node.G().u is Bie)
            {
                ((Bie)node.G().u).fP(node);
            }
            return statement;
        }
    }
}
