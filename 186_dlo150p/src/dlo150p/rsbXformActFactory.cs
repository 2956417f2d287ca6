/*
 * Builds the action object for a script node from its keyword and stores it on the node. parse
 * accepts only keys with the "rsb:" prefix and picks a class by the local keyword, where several
 * keywords share one class as aliases. It throws rsbXformException for any key it does not
 * recognize. A node that already carries an action is skipped, so constructors such as
 * rsbXformLast's can parse their parent ahead of the normal walk without building it twice. Once
 * the action is assigned, the node is offered to its parent when the parent's action is an
 * rsbXformIfCase, which is how rsbXformMatch picks up its rsb:else.
 */
using System;

namespace dlo150p 
{
    /// <summary>
    /// rsXformActFactory used to create a rsXformAct based on the keyword specified. rsbXformActFactory is
    /// a Factory that must be updated when a new keyword is added.
    /// </summary>
    internal sealed class rsbXformActFactory 
    {
        /// <summary>
        /// Creates an rsXformAct from the node passed in.
        /// </summary>
        /// <param name="node">The rsXformNode for which an rsXformAct is returned</param>
        /// <returns>the created action, or null if the node already has one</returns>
        public static rsbXformAct parse(rsbXformNode node) 
        {
            // Stays null only on the already-parsed path; every other path either assigns an
            // action or throws.
            rsbXformAct xfa = null;
            // The keyword without its prefix, compared against the names below; the full key is
            // used only for the prefix check and the error text.
            String kw = node.localKey();

            // rsbXformLast's constructor parses its parent, so the parent may already hold an
            // action when the walk reaches it; returning null here keeps that first action instead
            // of creating another.
            if (node.action != null) 
            {
                return null;   //already parsed - skip it
            } 
            else if (node.key().StartsWith("rsb:")) 
            {
                // The branches are tried in order and the first matching keyword decides the
                // class.
                if (rsbXformUtils.RScompare(kw, "info")) 
                {
                    xfa = new rsbXformInfo(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "set")) 
                {
                    xfa = new rsbXformSet(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "setc")) 
                {
                    xfa = new rsbXformSetc(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "setm")) 
                {
                    xfa = new rsbXformSetm(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "call")) 
                {
                    xfa = new rsbXformCall(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "check")) 
                {
                    xfa = new rsbXformCheck(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "enum")) 
                {
                    xfa = new rsbXformEnum(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "first")) 
                {
                    xfa = new rsbXformFirst(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "last")) 
                {
                    xfa = new rsbXformLast(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "unset")) 
                {
                    xfa = new rsbXformUnset(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "restrict")) 
                {
                    xfa = new rsbXformRestrict(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "include")) 
                {
                    // "include" builds rsbXformIncludel while "includec" builds rsbXformInclude,
                    // so the two keywords lead to different classes.
                    xfa = new rsbXformIncludel(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "includec")) 
                {
                    xfa = new rsbXformInclude(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "map")) 
                {
                    xfa = new rsbXformMap(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "cache")) 
                {
                    xfa = new rsbXformCache(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "select") || rsbXformUtils.RScompare(kw, "switch"))
                {
                    // select and switch share one class; the other multi-keyword branches below
                    // work the same way (equal/equals, exist/exists/notnull,
                    // notexist/notexists/null, notequal/notequals, validate/assert).
                    xfa = new rsbXformSelect(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "case"))
                {
                    xfa = new rsbXformCase(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "render")) 
                {
                    xfa = new rsbXformRender(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "else")) 
                {
                    xfa = new rsbXformElse(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "equal") || rsbXformUtils.RScompare(kw, "equals")) 
                {
                    xfa = new rsbXformEqual(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "exist") || rsbXformUtils.RScompare(kw, "exists") || rsbXformUtils.RScompare(kw, "notnull")) 
                {
                    xfa = new rsbXformExists(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "notexist") || rsbXformUtils.RScompare(kw, "notexists") || rsbXformUtils.RScompare(kw, "null")) 
                {
                    xfa = new rsbXformNotExists(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "notequal") || rsbXformUtils.RScompare(kw, "notequals")) 
                {
                    xfa = new rsbXformNotEqual(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "if")) 
                {
                    xfa = new rsbXformIf(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "throw")) 
                {
                    xfa = new rsbXformThrow(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "finally")) 
                {
                    xfa = new rsbXformFinally(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "pipe")) 
                {
                    xfa = new rsbXformPipe(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "try")) 
                {
                    xfa = new rsbXformTry(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "print")) 
                {
                    xfa = new rsbXformPrint(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "catch")) 
                {
                    xfa = new rsbXformCatch(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "break")) 
                {
                    xfa = new rsbXformBreak(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "push")) 
                {
                    // rsb:push becomes a call with its push flag set when any attribute name
                    // starts with "op" once lowered, so op="x" or OPERATION="x" both count; a push
                    // whose attributes are all named otherwise, e.g. item="x", becomes a plain
                    // rsbXformPush.
                    bool hasCallOperation = false;
                    rsbXformIterator nodeAttrs = node.ClAttrs.iterator();
                    while (nodeAttrs.hasNext())
                    {
                        rsbXformAttr x = (rsbXformAttr)nodeAttrs.next();
                        String localName = x.name();
                        if (localName.ToLower().StartsWith("op"))
                        {
                            hasCallOperation = true;
                            // One matching attribute settles the choice, so the scan stops at the
                            // first.
                            break;
                        }
                    }
                    if (hasCallOperation)
                    {
                        rsbXformCall call = new rsbXformCall(node);
                        call.setPush(true);
                        xfa = call;
                    }
                    else
                    {
                        xfa = new rsbXformPush(node);
                    }
                } 
                else if (rsbXformUtils.RScompare(kw, "match")) 
                {
                    xfa = new rsbXformMatch(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "continue")) 
                {
                    xfa = new rsbXformContinue(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "default"))
                {
                    xfa = new rsbXformDefault(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "script")) 
                {
                    xfa = new rsbXformScript(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "connector")) 
                {
                    xfa = new rsbXformConnector(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "import")) 
                {
                    xfa = new rsbXformImport(node);
                } 
                else if (rsbXformUtils.RScompare(kw, "validate") || rsbXformUtils.RScompare(kw, "assert")) 
                {
                    xfa = new rsbXformValidate(node);
                } 
                else 
                {
                    // An rsb: key whose local keyword matches none of the branches above is
                    // rejected, with the keyword in the message.
                    throw new rsbXformException("rsb:parse", "Could not recognize the keyword '" + kw + "'. Please verify the keyword name.", node);
                }
                
                // The action must be on the node before attach runs, because rsbXformMatch.attach
                // checks whether child.action is rsbXformElse; with the action still unset, an
                // rsb:else would stay behind as an ordinary child.
                node.action = xfa;
                // The parent's action is set only if the parent was parsed before this child; for
                // rsbXformMatch an rsb:else child is then removed from the parent's children and
                // kept as its else branch.
                if (node.parent() != null && node.parent().action is rsbXformIfCase) 
                {
                    ((rsbXformIfCase)node.parent().action).attach(node);
                }
            } 
            else 
            {
                // Keys without the rsb: prefix are rejected with the full key in the message.
                throw new rsbXformException("rsb:parse", "Could not recognize the keyword '" + node.key() + "'. Please verify the keyword name.", node);
            }

            // Non-null on every path that reaches this line.
            return xfa;
        }
    }
}
