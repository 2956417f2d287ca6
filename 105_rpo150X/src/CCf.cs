/*
 * Implements the script elements rsb:set, rsb:setc, rsb:setm, rsb:throw, rsb:try, rsb:unset and
 * rsb:validate, plus a queue that runs event script files. Each element class is built from a CyH
 * node and reads that node's attributes in its constructor, where an unknown name throws a Coy. It
 * does its work in DC, which first calls u() and OX(node.clj) on the Caa context. Cvf finds event
 * scripts in an events folder and runs them either at once through a(...) or by queuing a Cvb that
 * a Cvn loop takes off on a thread started when needed. The shared events list is the lock object
 * on both sides. A failing event is reported by running or queuing a "log" event.
 */
using System;

using System.Windows.Forms;
using System.IO;

using System.Threading;



using rpo150X;


namespace rpo150X
{
    /// <summary>
    /// Set element: reads item, attr, value, ns and copyfrom, then B writes one attribute value,
    /// adds a namespace and/or copies another item into the target. CvW reuses all of this and
    /// replaces only DF and GZ.
    /// </summary>
    internal class Cvr : Cql
    {
        /// <summary>
        /// Each CSS field wraps the raw text of one attribute and is null when that attribute was
        /// absent.
        /// </summary>
        private CSS item = null;
        private CSS attr = null;
        /// <summary>
        /// Protected internal so the CvW override of GZ can read it.
        /// </summary>
        protected internal CSS value = null;
        private CSS ns = null;

        private CSS copyItem = null;

        /// <summary>
        /// Node this element came from; stays null for instances built with the string constructor,
        /// so their CSS wrappers and errors get a null node.
        /// </summary>
        protected internal CyH cvO;

        public Cvr(CyH cs)
        {
            cvO = cs;
            string item_ = null;
            string attr_ = null;
            string value_ = null;
            string ns_ = null;
            string copyfrom = null;

            // Names are matched exactly and case-sensitively; an unknown name throws with the DF
            // prefix, so CvW reports rsb:setc. A repeated attribute keeps its last value.
            CHi e = cvO.clg.g();
            while (e.Do())
            {
                Cyv csb = (Cyv)e.DL();
                string ca = csb.B();
                string cb = csb.g();
                if (ca.Equals("item"))
                {
                    item_ = cb;
                }
                else if (ca.Equals("attr"))
                {
                    attr_ = cb;
                }
                else if (ca.Equals("value"))
                {
                    value_ = cb;
                }
                else if (ca.Equals("ns"))
                {
                    ns_ = cb;
                }
                else if (ca.Equals("copyfrom"))
                {
                    copyfrom = cb;
                }
                else
                    throw new Coy(this.DF(), "Unknown attribute \"" + ca + "\".", cvO);
            }
            InitData(item_, attr_, value_, ns_, copyfrom);
        }

        /// <summary>
        /// Used by Cvl to build one set per code line without a node; Cvl then calls the static B
        /// directly instead of DC.
        /// </summary>
        public Cvr(string item_, string attr_, string value_, string ns_, string copyfrom)
        {
            InitData(item_, attr_, value_, ns_, copyfrom);
        }

        private void InitData(string item_, string attr_, string value_, string ns_, string copyfrom)
        {
            if (item_ != null)
            {
                item = new CSS(item_, cvO);
            }
            if (attr_ != null)
            {
                attr = new CSS(attr_, cvO);
            }
            if (value_ != null)
            {
                value = new CSS(value_, cvO);
            }
            if (ns_ != null)
            {
                ns = new CSS(ns_, cvO);
            }
            if (copyfrom != null)
            {
                copyItem = new CSS(copyfrom, cvO);
            }

            // At least one of attr or item is required. copyfrom may only target an item, so
            // giving it together with attr is rejected.
            if (attr == null && item == null)
            {
                throw new Coy(this.DF(), "The 'attr' or the 'item' parameter  must be specified.", cvO);
            }
            if (copyItem != null && attr != null)
            {
                throw new Coy(this.DF(), "You cannot copy an item into an attribute.", cvO);
            }

        }

        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            Cvr.B(this, cx);
        }

        /// <summary>
        /// Static so that Cvl can apply instances built on the fly. The target is the named item
        /// obtained through bintr.t, or bintr.ks() when no item is given.
        /// </summary>
        public static void B(Cvr osp, Caa bintr)
        {
            Col target = null;
            if (osp.item != null)
            {
                target = bintr.t(osp.item.Q(bintr));
            }
            else
            {
                target = bintr.ks();
            }


            string aname = null;
            // With no attr, aname stays null and no attribute is written; ns and copyfrom can
            // still act on the target.
            if (osp.attr != null)
            {
                aname = osp.attr.Q(bintr);
            }
            if (aname != null)
            {
                string val = osp.GZ(bintr);
                // A dot splits the name at its first dot: "in.name" writes attribute "name" on
                // item "in", fetched with bintr.t("in"), and target is not used. Giving a dotted
                // name together with item is an error.
                int li = aname.IndexOf('.');
                if (osp.item != null && li != -1)
                {
                    string message = osp.DF();
                    message += "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is "
                        + osp.item.Q(bintr) + " and attr parameter specified is " + aname + ".";
                    throw new Coy(message, osp.cvO);
                }
                if (li != -1)
                {
                    string itemName = aname.Substring(0, li);
                    Col attrItem = bintr.t(itemName);
                    string anm = aname.Substring(li + 1);
                    attrItem.UZ(anm, val);
                }
                else
                {
                    target.UZ(aname, val);
                }
            }

            // The namespace goes to target, even when the attribute itself was written to a dotted
            // item.
            if (osp.ns != null)
            {
                Ceo ino = new Ceo(osp.ns.Q(bintr));
                if (ino != null)
                {
                    target.nw(ino.Q, ino.bns);
                }
                else
                {
                    throw new Coy(osp.DF(), "Invalid namespace: " + osp.ns.Q(bintr), osp.cvO);
                }
            }

            // The source is looked up with bintr.a instead of t, and a null result is reported as
            // a missing item.
            if (osp.copyItem != null)
            {
                Col copyItemNode = bintr.a(osp.copyItem.Q(bintr));
                if (copyItemNode == null)
                {
                    throw new Coy(osp.DF(), "The item " + osp.copyItem.Q(bintr) + " does not exist.", osp.cvO);
                }
                target.UE(copyItemNode, true);
            }


        }


        /// <summary>
        /// Tag name used as the prefix of error messages; CvW returns "rsb:setc".
        /// </summary>
        protected internal virtual string DF()
        {
            string glw = "rsb:set";

            return glw;
        }

        /// <summary>
        /// Without a value attribute, the value is the output of the element's children. The
        /// current output from ko() is saved, a fresh CMM is installed with OP, each child's Cql is
        /// run, and the CMM's N() result is passed through CTf.S. The finally block puts the saved
        /// output back even if a child throws. With a value attribute, its Q result is used. With
        /// neither a value nor a node, the value is "".
        /// </summary>
        protected internal virtual string GZ(Caa bintr2)
        {
            string val = "";

            if ((this.value == null) && (cvO != null))
            {
                Cqg xm2 = null;
                try
                {

                    CMM sb2 = new CMM();
                    xm2 = bintr2.ko();
                    bintr2.OP(sb2);

                    CHM auh = cvO.r();
                    CHi rou2 = auh.g();
                    while (rou2.Do())
                    {
                        CyH cs = (CyH)rou2.DL();
                        // Child nodes whose b is null are skipped.
                        Cql tx = (Cql)cs.b;
                        if (tx != null)
                        {
                            tx.DC(bintr2);
                        }
                    }
                    val = CTf.S(sb2.N());
                }
                finally
                {
                    bintr2.OP(xm2);
                }

            }
            else
            {
                if (this.value != null)
                {
                    val = this.value.Q(bintr2);
                }
            }

            return val;
        }


    }


    /// <summary>
    /// setc variant that takes the value literally. With no value attribute it uses the node's own
    /// g() text and never runs the children. Otherwise it uses value.ToString() instead of Q.
    /// </summary>
    internal sealed class CvW : Cvr
    {

        public CvW(CyH cs)
            : base(cs)
        {
        }

        protected internal override string DF()
        {
            string glw = "rsb:setc";

            return glw;
        }

        protected internal override string GZ(Caa bintr2)
        {
            string val = "";

            if ((this.value == null) && (cvO != null))
            {
                val = cvO.g();
            }
            else
            {
                if (this.value != null)
                {
                    val = this.value.ToString();
                }
            }

            return val;
        }


    }

    /// <summary>
    /// setm element: applies many "name = value" lines from its body text, each one through Cvr.B
    /// with the same item and ns.
    /// </summary>
    internal sealed class Cvl : Cql
    {

        private CyH cvO;

        private string item;
        private string ns;
        private string code;

        public Cvl(CyH cs)
        {
            cvO = cs;
            InitAttrs();
        }

        private void InitAttrs()
        {
            string item_ = null;
            // The code comes from the node's g() text; the only attributes accepted are item and
            // ns.
            string code_ = cvO.g();
            string ns_ = null;

            CHi e = cvO.clg.g();
            while (e.Do())
            {
                Cyv csb = (Cyv)e.DL();
                string ca = csb.B();
                string cb = csb.g();
                if (ca.Equals("item"))
                {
                    item_ = cb;
                }
                else if (ca.Equals("ns"))
                {
                    ns_ = cb;
                }
                else
                    throw new Coy("rsb:setm", "Unknown attribute \"" + ca + "\".", cvO);
            }
            this.InitData(item_, code_, ns_);
        }

        private void InitData(string item, string code, string ns)
        {
            this.item = item;
            this.code = code;
            this.ns = ns;
        }

        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            Cvl.O(this, cx);
        }

        public static void O(Cvl oqc, Caa bintr)
        {
            string CRLF = "\r\n";


            // Line endings are normalized in two steps, CRLF to LF and then every LF to CRLF, so
            // "a=1\nb=2\r\n" becomes "a=1\r\nb=2\r\n" with no doubled CR. A null code stays null.
            String body = oqc.code == null ? null : oqc.code.Replace("\r\n", "\n").Replace("\n", CRLF);
            // The body is split at CRLF by CXT.ON; a null result means nothing is applied.
            String[] instructions = CXT.ON(body, CRLF);
            if (instructions != null)
            {

                for (int i = 0; i < instructions.Length; i++)
                {
                    string ovhi = instructions[i];
                    // Lines for which CXT.OH returns true are skipped without error.
                    if (CXT.OH(ovhi))
                        continue;

                    int li = ovhi.IndexOf('=');
                    // li <= 0 rejects both a line with no '=' (-1) and one that starts with '='
                    // (empty name). Splitting at the first '=' turns "a=b=c" into name "a" and
                    // value "b=c".
                    if (li <= 0)
                    {
                        throw new Coy("rsb:setm", "Invalid set code: \"" + ovhi + "\".", oqc.cvO);
                    }

                    string aname = ovhi.Substring(0, li).Trim();
                    string val = ovhi.Substring(li + 1).Trim();
                    // A value that opens with ''' may span lines. Following raw lines, not
                    // trimmed, are appended with CRLF until one ends with ''' or the list runs
                    // out. Advancing i stops those lines from being parsed as instructions.
                    // Example: "x = '''one" then "two'''" gives "one\r\ntwo". An unclosed block
                    // runs to the end and keeps its text.
                    if (val.StartsWith(@"'''"))
                    {
                        val = val.Substring(3); // remove the '''
                        while (!val.EndsWith(@"'''") && i < instructions.Length - 1)
                        {
                            val = val + CRLF + instructions[++i];
                        }
                        if (val.EndsWith(@"'''"))
                        {
                            val = val.Substring(0, val.Length - 3);
                        }
                    }
                    else if (val.StartsWith("\""))
                    {
                        // One pair of double quotes is removed; the closing quote is stripped only
                        // if present. 'x = "hi"' gives hi, and there is no multi-line form.
                        val = val.Substring(1);
                        if (val.EndsWith("\""))
                        {
                            val = val.Substring(0, val.Length - 1);
                        }
                    }

                    // Each line passes the same checks as set. Because a value is supplied, GZ
                    // returns value.Q(bintr) instead of running children. CoT failures are
                    // rethrown with the offending line quoted.
                    try
                    {
                        Cvr fjxc = new Cvr(oqc.item, aname, val, oqc.ns, null);
                        Cvr.B(fjxc, bintr);
                    }
                    catch (CoT koh)
                    {
                        throw new Coy("rsb:setm", "Failed to execute set code: \"" + ovhi + "\". Error: " + CXT.wf(koh), oqc.cvO);
                    }
                }
            }
        }


    }

    /// <summary>
    /// Throw element: raises a Coy built from its code, message and details attributes each time it
    /// runs.
    /// </summary>
    internal sealed class Cvu : Cql
    {


        private CyH cvO;

        private CSS codeOb;
        private CSS messageOb;
        private CSS detailsOb;


        public Cvu(CyH cs)
        {
            this.cvO = cs;

            CHi e = cvO.clg.g();
            while (e.Do())
            {
                Cyv csb = (Cyv)e.DL();
                string ca = csb.B();
                string cb = csb.g();
                // code must match exactly; the others match by prefix, so "description", "desc"
                // and "message" all set the message. A later match overwrites an earlier one.
                if (ca.Equals("code"))
                {
                    codeOb = new CSS(cb, cvO);
                }
                else if (ca.StartsWith("desc") || ca.StartsWith("mes"))
                {
                    messageOb = new CSS(cb, cvO);
                }
                else if (ca.StartsWith("details"))
                {
                    this.detailsOb = new CSS(cb, cvO);
                }
                else
                    throw new Coy("rsb:throw", "Unknown attribute " + ca + ".", cvO);
            }

            // code is mandatory; message and details default to empty CSS so that DC can call Q on
            // all three unconditionally.
            if (codeOb == null)
                throw new Coy("rsb:throw", "Attribute code must be specified.", cvO);
            if (this.messageOb == null)
                this.messageOb = new CSS("", cvO);
            if (this.detailsOb == null)
                this.detailsOb = new CSS("", cvO);
        }

        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            // All three are evaluated against the context when the element runs, and details is
            // attached through M before throwing.
            Coy it = new Coy(codeOb.Q(cx), this.messageOb.Q(cx), cvO);
            it.M(this.detailsOb.Q(cx));
            throw it;
        }


    }

    /// <summary>
    /// Try element: runs its body and hands errors to the catch (Coe) children and the finally
    /// (CSi) child that GU collects.
    /// </summary>
    internal sealed class Cvp : Cql, Cok
    {


        private CyH cvO;

        private CHM catchMgr;
        private CSi finallymy = null;


        public Cvp(CyH cs)
        {
            this.cvO = cs;
            catchMgr = new CHM();
            // Any attribute is rejected; a null attribute list is accepted.
            if (cs.clg != null && cs.clg.N() != 0)
            {
                throw new Coy("rsb:try", "rsb:try should not have any attributes.", cvO);
            }
        }

        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            // Body children run in order. CoT errors go to Y. Any other exception is wrapped as
            // CoT("system", Cyk.u(e)) so that handlers see one type. The finally child runs
            // afterwards in every case, including when Y rethrows.
            try
            {
                CHM sls = cvO.r();
                CHi i1 = sls.g();
                while (i1.Do())
                {
                    CyH cs1 = (CyH)i1.DL();
                    Cql bintr = (Cql)cs1.b;
                    if (bintr != null)
                    {
                        bintr.DC(cx);
                    }
                }
            }
            catch (CoT e)
            {
                this.Y(e, cx);
            }
            catch (System.Exception e)
            {
                CoT oc = new CoT("system", Cyk.u(e));
                this.Y(oc, cx);
            }
            finally
            {
                if (this.finallymy != null)
                {
                    this.finallymy.DC(cx);
                }
            }
        }

        /// <summary>
        /// The error is offered to each catch in registration order: a(qf), then DC, then g(). The
        /// first handler whose g() is true ends the search. With no handlers, or none returning
        /// true, qf is rethrown, and for non-CoT errors that is the wrapped form.
        /// </summary>
        private void Y(CoT qf, Caa cx)
        {
            bool nvt = false;
            for (int i = 0; i < catchMgr.N(); i++)
            {
                Coe cB = (Coe)catchMgr.M(i);
                cB.a(qf);
                cB.DC(cx);
                if ((nvt = cB.g()))
                {
                    break;
                }
            }
            if (!nvt)
            {
                throw qf;
            }
        }

        /// <summary>
        /// Coe and CSi children are passed to cvO.S and kept here; other child kinds are ignored. A
        /// second finally is an error.
        /// </summary>
        public void GU(CyH cs)
        {
            if (cs.b is Coe)
            {
                cvO.S(cs);
                catchMgr.u(cs.b);
            }
            else if (cs.b is CSi)
            {
                if (this.finallymy == null)
                {
                    this.finallymy = (CSi)cs.b;
                }
                else
                {
                    throw new Coy("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", cvO);
                }
                cvO.S(cs);
            }
        }



    }


    /// <summary>
    /// Unset element: removes an attribute, a namespace or a whole item.
    /// </summary>
    internal sealed class CvJ : Cql
    {
        private CSS col;
        private CSS attr;
        private CSS ns;

        /// <summary>
        /// attrName and dCol are written by DC and keep their values after it returns.
        /// </summary>
        internal string attrName;
        internal Col dCol = null;

        private CyH cvO;


        public CvJ(CyH cs)
        {
            this.cvO = cs;

            CHi e = cvO.clg.g();
            while (e.Do())
            {
                Cyv csb = (Cyv)e.DL();
                string ca = csb.B();
                string cb = csb.g();
                // Attribute names are compared through CMo.N.
                if (CMo.N(ca, "item"))
                {
                    col = new CSS(cb, cvO);
                }
                else if (CMo.N(ca, "attr"))
                {
                    this.attr = new CSS(cb, cvO);
                }
                else if (CMo.N(ca, "ns"))
                {
                    this.ns = new CSS(cb, cvO);
                }
                else
                    throw new Coy("rsb:unset", "Unknown attribute \"" + ca + "\".", cvO);
            }
        }

        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            int index;

            if (col != null)
            {
                // The item is fetched with cx.e, and dCol may be null; in that case nothing is
                // removed and no error is raised.
                dCol = cx.e(col.Q(cx));
            }
            else
            {
                dCol = cx.ks();
            }

            if (this.attr != null)
            {
                this.attrName = attr.Q(cx);

                index = 0;
                // Same split rule as set: "in.name" replaces dCol with item "in" and sets attrName
                // to "name".
                if ((index = this.attrName.IndexOf('.')) != -1)
                {
                    dCol = cx.e(this.attrName.Substring(0, index));
                    this.attrName = this.attrName.Substring(index + 1);
                }
            }

            // The namespace is removed with nv only when an item was found.
            if (this.ns != null)
            {
                Ceo ino = new Ceo(this.ns.Q(cx));
                if (ino != null)
                {
                    if (dCol != null)
                    {
                        dCol.nv(ino.Q, ino.bns);
                    }
                }
                else
                {
                    throw new Coy("rsb:unset", "Invalid namespace declaration: " + this.ns.Q(cx), cvO);
                }
            }

            // With an attribute name, only that attribute is removed. Otherwise, with item set,
            // the whole item is deleted through cx.X, but names starting with "_" are refused.
            // With ns alone nothing more happens.
            if (dCol != null)
            {
                if (attrName != null)
                {
                    dCol.Gq(attrName);
                }
                else if (col != null)
                {
                    if (col.Q(cx).StartsWith("_"))
                        throw new Coy("rsb:unset", "You cannot delete an item whose name start with _ :" + col.Q(cx), cvO);
                    cx.X(col.Q(cx));
                }
            }
        }




    }

    /// <summary>
    /// Validate element: throws when the named item is missing or the named attribute is missing or
    /// empty.
    /// </summary>
    internal sealed class Cvg : Cql
    {
        protected internal CyH cvO;

        protected internal CSS item = null;
        protected internal CSS attr = null;
        protected internal CSS code = null;
        protected internal CSS message = null;

        public Cvg(CyH cs)
        {
            this.cvO = cs;

            CHi e = cvO.clg.g();
            while (e.Do())
            {
                Cyv csb = (Cyv)e.DL();
                string ca = csb.B();
                string cb = csb.g();
                // Names are lowercased first, so matching ignores case. The "attr" prefix also
                // accepts "attribute".
                ca = ca.ToLower();
                if (ca.Equals("item"))
                {
                    item = new CSS(cb, cvO);
                }
                else if (ca.StartsWith("attr"))
                {
                    this.attr = new CSS(cb, cvO);
                }
                else if (ca.Equals("code"))
                {
                    code = new CSS(cb, cvO);
                }
                else if (ca.StartsWith("desc") || ca.StartsWith("mes"))
                {
                    this.message = new CSS(cb, cvO);
                }
                else
                    throw new Coy("rsb:validate", "Unknown attribute " + ca + ".", cvO);
            }

            if (this.attr == null && item == null)
            {
                throw new Coy("rsb:validate", "Attribute 'item' or 'attr' must be specified for rsb:validate.", cvO);
            }
        }

        /// <summary>
        /// The item comes from item, or from the part of a dotted attr before its first dot, which
        /// wins when both are given.
        /// </summary>
        public void DC(Caa cx)
        {
            cx.u();
            cx.OX(cvO.clj);
            bool result = true;
            string attrName = "";
            string colName = "";
            Col col = null;
            if (item != null)
            {
                colName = item.Q(cx);
                col = cx.e(colName);
            }
            if (this.attr != null)
            {
                attrName = this.attr.Q(cx);
                int dotPosition = attrName.IndexOf('.');
                if (dotPosition >= 0)
                {
                    colName = attrName.Substring(0, dotPosition);
                    col = cx.e(colName);
                    attrName = attrName.Substring(dotPosition + 1);
                }
                else
                {
                    // An undotted attr with no item is checked on cx.kA(), not on the ks() used by
                    // set and unset.
                    if (item == null)
                    {
                        col = cx.kA();
                    }
                }
            }

            if (result && col == null)
            {
                result = false;
            }

            // The attribute test runs only when Ceq.a(attrName) is false. It fails when
            // col.k(attrName) <= 0 or Ceq.a(col.f(attrName)) is true. With item alone, an existing
            // item passes.
            if (result && !Ceq.a(attrName))
            {
                if (result && col.k(attrName) <= 0)
                {
                    result = false;
                }
                if (result)
                {
                    result = !Ceq.a(col.f(attrName));
                }
            }

            if (!result)
            {
                // The error code defaults to "rsb:validate". The default message names the
                // attribute, or the item when there is none: attr "in.user" gives "The user
                // setting is required." A message attribute replaces that text entirely.
                string errorCode = "rsb:validate";
                if (code != null)
                {
                    errorCode = code.Q(cx);
                }

                // build default message
                string message = "The ";
                if (Ceq.a(attrName))
                {
                    message += colName;
                }
                else
                {
                    message += attrName;
                }
                message += " setting is required.";
                if (this.message != null)
                {
                    message = this.message.Q(cx);
                }

                throw new Coy(errorCode, message, cvO);
            }
        }



    }

    /// <summary>
    /// Worker loop that takes queued Cvb events from the list shared with Cvf and runs each script,
    /// locking on that list.
    /// </summary>
    internal sealed class Cvn
    {
        private Cav rbt;

        private CHM events = null;

        private string log = null;

        /// <summary>
        /// forceStop is set by Cvf.a. exiting is set here when the idle limit is reached and read
        /// by Cvf.d to decide whether a new thread is needed.
        /// </summary>
        public bool forceStop = false;

        public bool exiting = false;

        public Cvn(Cav rb, CHM events, string log)
        {
            rbt = rb;
            this.events = events;
            this.log = log;
        }


        public void c()
        {
            int idleCount = 0;
            while (!forceStop && idleCount < 20)
            {
                Cvb evOb = null;
                // While rbt.e() is null the loop sleeps in 500 ms steps without counting idle
                // rounds, so it stays until e() is non-null or forceStop is set. An exception from
                // Sleep ends the thread.
                if (rbt.e() == null)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
                else
                {
                    lock (events)
                    {
                        if (events.N() > 0)
                        {
                            // The oldest event, at index 0, is taken first.
                            evOb = (Cvb)events.d(0);
                            events.W(0);
                        }
                        else
                        {
                            // Each empty round counts. On the 20th, the queue is checked again
                            // after CyC.N. If an event arrived, the count drops back to 19 and the
                            // loop goes round once more. Otherwise exiting is set inside the lock,
                            // so a later Cvf.d sees it and starts a fresh thread.
                            idleCount++;
                            CyC.N(events, 100);
                            if (idleCount >= 20)
                            {
                                if (events.N() > 0)
                                {
                                    idleCount--;
                                }
                                else
                                {
                                    exiting = true;
                                }
                            }
                        }
                        CyC.d(events);
                    }
                    if (evOb == null)
                    {
                        continue;
                    }
                    // A dequeued event resets the count, so exiting takes 20 consecutive empty
                    // rounds.
                    idleCount = 0;
                    bool callbackInvoked = false;
                    try
                    {
                        // The event runs in a new context: a CvM with J(true), a context from
                        // rbt.M, bte.E set true, parameters applied through Cay, and the script
                        // path evOb.E run through c. crmon.y() goes to the result sink.
                        CvM crmon = new CvM(null);
                        crmon.J(true);
                        Coa cv = rbt.M(crmon, null, null);
                        Caa bintr = ((Cov)(cv)).k();

                        bintr.bte.E = (true);

                        rbt.u(cv, new Cay(evOb.l));
                        ((Cov)(cv)).c((evOb.E));
                        CHM rslt = crmon.y();
                        if (evOb.G != null)
                        {
                            callbackInvoked = true;
                            evOb.G.DH(rslt);
                        }

                    }
                    catch (System.Exception e)
                    {
                        // The result sink is still called with null on failure, unless it has
                        // already been called, so a caller waiting on it is not left without an
                        // answer.
                        if (evOb.G != null && !callbackInvoked)
                        {
                            evOb.G.DH(null);
                        }
                        // The failure is logged by queuing a "log" event to the log file with
                        // message, type and timestamp. This is skipped when the failed event is
                        // itself "log" (any case), so a failing log does not keep queuing more,
                        // and when no log path is set. The log event has no result sink.
                        if (!evOb.o.ToLower().Equals("log") && log != null && !log.Equals(""))
                        {
                            Col parameters = new Col();
                            parameters.nb("message", "Exception caused when trying to execute the event " + evOb.E + ".\n" + Cyk.u(e));
                            parameters.nb("type", "error");
                            parameters.nb("timestamp", Cap.t());

                            Cvb logTask = new Cvb(log, "log", parameters, null);
                            lock (events)
                            {
                                events.Add(logTask);
                                CyC.d(events);
                            }
                        }
                    }

                }

            }

        }

    }
    /// <summary>
    /// One queued event: E is the script file path, l the parameters, G the result sink or null,
    /// and o the event name as requested, which is compared with "log".
    /// </summary>
    internal sealed class Cvb
    {
        public string E;

        public Col l;

        public CeT G = null;

        public string o = "";

        public Cvb(string fl, string oa, Col ol, CeT rsltI)
        {
            E = fl;
            l = ol;
            o = oa;
            G = rsltI;
        }
    }


    /// <summary>
    /// Event manager: finds event scripts and runs them either synchronously or through the Cvn
    /// queue.
    /// </summary>
    internal sealed class Cvf
    {

        private string url;
        public Cav rbt = null;
        private CHM events = null;

        private Cvn eThread = null;
        Thread thrd = null;

        public Cvf(Cav rb)
        {
            // The events location is u("~/events") on Cpe.e()'s result when that exists. Otherwise
            // it is "events" under rb.O(), or under "." when that is null. log.rsb in that
            // location is the log event.
            CSW olcM2 = Cpe.e();
            string logFile;

            if (olcM2 != null)
            {
                url = olcM2.u("~/events");
            }
            else if (rb.O() != null)
            {
                url = Ceq.LL(rb.O(), "events");
            }
            else
            {
                url = Ceq.LL(".", "events");
            }

            rbt = rb;
            events = new CHM();

            logFile = Ceq.LL(url, "log.rsb");
            // The runner shares the events list, but its thread is created only when d queues an
            // event.
            this.eThread = new Cvn(rb, events, logFile);
        }

        /// <summary>
        /// Sets the stop flag under the queue lock. The loop checks it at the start of each round,
        /// so an event already running finishes first.
        /// </summary>
        public void a()
        {
            lock (events)
            {
                eThread.forceStop = (true);
            }
        }

        /// <summary>
        /// Reports whether an event script exists, appending ".rsb" when missing: "onSave" looks
        /// for onSave.rsb. The path is built with Ceq.LL, while a and d use Ceq.Q with a context.
        /// </summary>
        public bool N(string lname)
        {
            string eventFile = Ceq.LL(this.url, lname);
            if (!eventFile.EndsWith(".rsb"))
            {
                eventFile += ".rsb";
            }

            if (File.Exists(eventFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs an event on the calling thread and returns crmon.y(). It returns null for an empty
        /// or null name, a null rbt, a missing file, or a caught exception.
        /// </summary>
        public CHM a(string l, Col c)
        {
            try
            {

                if (l == null || l.Length < 1 || rbt == null)
                {
                    return null;
                }

                CvM crmon = new CvM(null);
                crmon.J(true);
                Coa cv = rbt.M(crmon, null, null);
                Caa bintr = ((Cov)(cv)).k();

                string eventFile = Ceq.Q(bintr, this.url, l);
                if (!eventFile.EndsWith(".rsb"))
                {
                    eventFile += ".rsb";
                }

                if (File.Exists(eventFile))
                {
                    bintr.bte.E = (true);
                    rbt.u(cv, new Cay(c));
                    ((Cov)(cv)).c((eventFile));
                    return crmon.y();
                }
            }
            catch (System.Exception exp)
            {
                // Failures are reported by running the "log" event synchronously through a.
                // Skipping this for "log" itself limits the recursion to one level.
                if (!l.ToLower().Equals("log"))
                {
                    Col parameters = new Col();
                    parameters.nb("message", "Exception caused when trying to execute the event " + l + ".\n" + Cyk.u(exp));
                    parameters.nb("type", "error");
                    parameters.nb("timestamp", Cap.t());
                    this.a("log", parameters);
                }
            }
            return null;

        }

        /// <summary>
        /// Queues an event so the Cvn thread runs it later; r, if given, gets the result on that
        /// thread.
        /// </summary>
        public void d(string l, Col c, CeT r)
        {

            // When Ceq.a() is true, the call returns without queuing and without calling r.
            if (Ceq.a())
            {
                return;
            }

            try
            {

                if (l == null || l.Length < 1 || rbt == null)
                {
                    // Invalid input calls r with null at once, so the caller still gets an answer.
                    if (r != null)
                    {
                        r.DH(null);
                    }
                    return;
                }

                // This context is used only to resolve the file path; the runner builds its own
                // CvM and context when it runs the event.
                CvM crmon = new CvM(null);
                Coa cv = rbt.M(crmon, null, null);
                Caa bintr = ((Cov)(cv)).k();

                string eventFile = Ceq.Q(bintr, this.url, l);
                if (!eventFile.EndsWith(".rsb"))
                {
                    eventFile += ".rsb";
                }

                // A missing file queues nothing and r is not called.
                if (File.Exists(eventFile))
                {
                    Cvb evOb = new Cvb(eventFile, l, c, r);
                    lock (events)
                    {
                        events.Add(evOb);
                        // The thread is started inside the same lock that adds the event; a runner
                        // that is exiting counts as gone, so the event is not left without one.
                        if (thrd == null || !thrd.IsAlive || eThread.exiting)
                        {
                            eThread.exiting = false;
                            thrd = new Thread(new ThreadStart(eThread.c));
                            thrd.Start();
                        }
                        CyC.d(events);
                    }
                }
            }
            catch (System.Exception exp)
            {
                // A failure queues a "log" event through d with the same r, so r receives that log
                // run's result instead. This is skipped when the failed event is "log" itself.
                if (!l.ToLower().Equals("log"))
                {
                    Col parameters = new Col();
                    parameters.nb("message", "Exception caused when trying to execute the event " + l + ".\n" + Cyk.u(exp));
                    parameters.nb("type", "error");
                    parameters.nb("timestamp", Cap.t());
                    d("log", parameters, r);
                }
            }
        }

    }

}
