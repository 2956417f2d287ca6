/*
 * Builds the keyword object for a parsed element, choosing the class by the element's name. The
 * element's x() must start with "rsb:". The new keyword is stored on element.chr, and the parent
 * keyword is notified through SrD.qm when it implements that interface. This lets containers such
 * as rsb:match pick up following blocks like rsb:else.
 */
using System;

namespace dyo150f
{
    internal sealed class SHS
    {
        /// <summary>
        /// Any name that is not recognised, or any element outside the rsb: prefix, throws SrY with
        /// code "rsb:parse".
        /// </summary>
        public static Srr S(SFv element)
        {
            Srr keyword = null;
            string name = element.G();

            // A second call for the same element returns null instead of the stored keyword, so
            // callers that only need the element built, such as SHt, call this and then read
            // element.chr.
            if (element.chr != null)
            {
                return null;
            }

            // The prefix test uses x(), while the keyword matching below uses G().
            if (element.x()
                .StartsWith("rsb:"))
            {
                if (Sun.R(name, "info"))
                {
                    keyword = new Siw(element);
                }
                else if (Sun.R(name, "set"))
                {
                    keyword = new Sbt(element);
                }
                else if (Sun.R(name, "setc"))
                {
                    keyword = new SbK(element);
                }
                else if (Sun.R(name, "setm"))
                {
                    keyword = new Sbr(element);
                }
                else if (Sun.R(name, "call"))
                {
                    keyword = new SrX(element);
                }
                else if (Sun.R(name, "check"))
                {
                    keyword = new Sib(element);
                }
                else if (Sun.R(name, "enum"))
                {
                    keyword = new SPA(element);
                }
                else if (Sun.R(name, "first"))
                {
                    keyword = new SiS(element);
                }
                else if (Sun.R(name, "last"))
                {
                    keyword = new SHt(element);
                }
                else if (Sun.R(name, "unset"))
                {
                    keyword = new SbH(element);
                }
                else if (Sun.R(name, "restrict"))
                {
                    keyword = new SHj(element);
                }
                else if (Sun.R(name, "include"))
                {
                    keyword = new SiL(element);
                }
                else if (Sun.R(name, "includec"))
                {
                    keyword = new SiX(element);
                }
                else if (Sun.R(name, "map"))
                {
                    keyword = new SHH(element);
                }
                else if (Sun.R(name, "cache"))
                {
                    keyword = new SrF(element);
                }
                else if (Sun.R(name, "select") || Sun.R(name, "switch"))
                {
                    keyword = new SbS(element);
                }
                else if (Sun.R(name, "case"))
                {
                    keyword = new SHZ(element);
                }
                else if (Sun.R(name, "render"))
                {
                    keyword = new SHv(element);
                }
                else if (Sun.R(name, "else"))
                {
                    keyword = new SPg(element);
                }
                else if (Sun.R(name, "equal") || Sun.R(name, "equals"))
                {
                    keyword = new Siu(element);
                }
                else if (Sun.R(name, "exist") || Sun.R(name, "exists") || Sun.R(name, "notnull"))
                {
                    keyword = new Siq(element);
                }
                else if (Sun.R(name, "notexist") || Sun.R(name, "notexists") || Sun.R(name, "null"))
                {
                    keyword = new Sic(element);
                }
                else if (Sun.R(name, "notequal") || Sun.R(name, "notequals"))
                {
                    keyword = new SiF(element);
                }
                else if (Sun.R(name, "if"))
                {
                    keyword = new SiH(element);
                }
                else if (Sun.R(name, "throw"))
                {
                    keyword = new SbP(element);
                }
                else if (Sun.R(name, "finally"))
                {
                    keyword = new Sie(element);
                }
                else if (Sun.R(name, "pipe"))
                {
                    keyword = new SHg(element);
                }
                else if (Sun.R(name, "try"))
                {
                    keyword = new Sbi(element);
                }
                else if (Sun.R(name, "print"))
                {
                    keyword = new SHw(element);
                }
                else if (Sun.R(name, "catch"))
                {
                    keyword = new SrL(element);
                }
                else if (Sun.R(name, "break"))
                {
                    keyword = new SrP(element);
                }
                else if (Sun.R(name, "push"))
                {
                    // rsb:push becomes an SrX with C(true) when any attribute name, lower-cased,
                    // starts with "op"; otherwise it becomes SHA.
                    bool isOperation = false;
                    Sue attributes = element.X.B();
                    while (attributes.qf())
                    {
                        SFA attribute = (SFA) attributes.qV();
                        string attributeName = attribute.K();
                        if (attributeName.ToLower()
                                .StartsWith("op"))
                        {
                            isOperation = true;
                            break;
                        }
                    }

                    if (isOperation)
                    {
                        SrX call = new SrX(element);
                        call.C(true);
                        keyword = call;
                    }
                    else
                    {
                        keyword = new SHA(element);
                    }
                }
                else if (Sun.R(name, "match"))
                {
                    keyword = new SHb(element);
                }
                else if (Sun.R(name, "continue"))
                {
                    keyword = new Srv(element);
                }
                else if (Sun.R(name, "default"))
                {
                    keyword = new Sbe(element);
                }
                else if (Sun.R(name, "script"))
                {
                    keyword = new Srg(element);
                }
                else if (Sun.R(name, "connector"))
                {
                    keyword = new Srn(element);
                }
                else if (Sun.R(name, "import"))
                {
                    keyword = new SiD(element);
                }
                else if (Sun.R(name, "validate") || Sun.R(name, "assert"))
                {
                    keyword = new Sbb(element);
                }
                else
                {
                    throw new SrY("rsb:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", element);
                }

                // Stored before the parent is notified, so the parent's qm can inspect node.chr.
                element.chr = keyword;
                // Only parents that already have a keyword are told; a parent not yet built
                // receives no notice here.
                if (element.D() != null && (element.D().chr is SrD))
                {
                    ((SrD)element.D().chr).qm(element);
                }
            }
            else
            {
                throw new SrY("rsb:parse", "Could not recognize the keyword '" + element.x() + "'. Please verify the keyword name.", element);
            }

            return keyword;
        }
    }
}
