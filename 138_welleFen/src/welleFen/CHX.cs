/*
 * Holds two classes. CHa is an item that forwards each overridden member to whatever item its
 * context's b() returns at the moment of the call. CHX implements the push keyword. Its pl chooses
 * an item by name or takes the context default, then temporarily sets rss:title and
 * rss:description on it. The description comes from an attribute or from the captured output of
 * the child keywords. pl may also add a meta item, hands the item to context.QY, and afterwards
 * restores the saved values and calls Sg for the meta item. The chosen item is kept in a field, so
 * it changes with every run.
 */
using System;
using System.Web;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// <p>Provides item wrapper addtions.</p>
    /// </summary>
    /// <remarks>
    /// Every operation is forwarded to the item returned by the context.
    /// </remarks>
    internal sealed class CHa : CyC
    {
        public CHa(Cpl reflectorArg)
        {
            _context = reflectorArg;
        }
        // methods that must be overriden from CyC.


        public override void Yk(string ns, string vv)
        {
            // b() is called again on every member call and never cached, so each call reaches
            // whatever item the context holds at that moment.
            CyC sf = _context.b();
            sf.Yk(ns, vv);
        }

        public override void VR(CyC b)
        {
            CyC sf = _context.b();
            sf.VR(b);
        }
        public override void wm(string rr, string rv)
        {
            CyC sf = _context.b();
            sf.wm(rr, rv);
        }
        public override void VX(string ns)
        {
            CyC sf = _context.b();
            sf.VX(ns);
        }
        public override void pm()
        {
            CyC sf = _context.b();
            sf.pm();
        }
        public override CyC wi(string ss, bool dd)
        {
            CyC sf = _context.b();
            CyC rv = sf.wi(ss, dd);
            return rv;
        }
        public override void wN(CyC tc, bool dd)
        {
            CyC sf = _context.b();
            sf.wN(tc, dd);
        }
        public override string wE(string ss, bool dd)
        {
            CyC sf = _context.b();
            string rt = sf.wE(ss, dd);
            return rt;
        }
        public override string fh(string ss, bool dd, int tt)
        {
            CyC sf = _context.b();
            string rv = sf.fh(ss, dd, tt);
            return rv;
        }
        public override int wQ(string ss, bool dd)
        {
            CyC sf = _context.b();
            int rv = sf.wQ(ss, dd);
            return rv;
        }
        public override Cid wG(string ss, bool dd)
        {
            CyC sf = _context.b();
            Cid rv = sf.wG(ss, dd);
            return rv;
        }
        public override string wd(string ss, bool dd)
        {
            CyC sf = _context.b();
            string rv = sf.wd(ss, dd);
            return rv;
        }
        public override Cid pN()
        {
            CyC sf = _context.b();
            Cid rv = sf.pN();
            return rv;
        }
        public override string VB(string ns)
        {
            CyC sf = _context.b();
            string rv = sf.VB(ns);
            return rv;
        }
        public override Cmw pE()
        {
            CyC sf = _context.b();
            Cmw rv = sf.pE();
            return rv;
        }
        public override Cid wA(string nn, bool ff)
        {
            CyC sf = _context.b();
            Cid rv = sf.wA(nn, ff);
            return rv;
        }
        public override void Yf(string dv, string ov)
        {
            CyC sf = _context.b();
            sf.Yf(dv, ov);
        }
        public override bool wl(string cc, string oo)
        {
            CyC sf = _context.b();
            bool rv = sf.wl(cc, oo);
            return rv;
        }
        public override void wO(string tt, string vv)
        {
            CyC sf = _context.b();
            sf.wO(tt, vv);
        }
        public override void wz(string tt, string vv)
        {
            CyC sf = _context.b();
            sf.wz(tt, vv);
        }
        public override void wz(string tt, Cid vv)
        {
            CyC sf = _context.b();
            sf.wz(tt, vv);
        }
        public override void VS(Cid cc)
        {
            CyC sf = _context.b();
            sf.VS(cc);
        }


        /// <summary>
        /// The only source of the target item for every forwarded call.
        /// </summary>
        private Cpl _context = null;

        private string _separator = "_";
    }
    //====================================================================
    // END CLASS
    //====================================================================

    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// <p>Implements the rsb:push keyword that pushes an item
    /// to the output.</p>
    /// </summary>
    internal sealed class CHX : CRC
    {
        // the encoding attribute of the keyword.
        private CyB _encoding;
        // the description attribute of the keyword.
        private CyB _description;
        // the item attribute of the keyword.
        private CyB _itemName;
        // the item that is pushed.
        private CyC _item;
        // the meta attribute of the keyword.
        private CyB _meta;
        // the keyword in the script hierarchy.
        private CjV _keyword;
        // the title attribute of the keyword.
        private CyB _title;

        public CHX(CjV keyword)
        {
            _keyword = keyword;
            Cis attributes = _keyword.cgg.s();
            while (attributes.Vk())
            {
                CjX attribute = (CjX)attributes.pz();
                string name = attribute.s();
                string value = attribute.v();
                // item and title must match exactly through Cma.W. desc, meta and encod are
                // prefixes, so "description", "metadata" and "encoding" are all accepted.
                if (Cma.W(name, "item"))
                {
                    _itemName = new CyB(value, _keyword);
                }
                else if (Cma.W(name, "title"))
                {
                    _title = new CyB(value, _keyword);
                }
                else if (name.ToLower().StartsWith("desc"))
                {
                    _description = new CyB(value, _keyword);
                }
                else if (name.ToLower().StartsWith("meta"))
                {
                    _meta = new CyB(value, _keyword);
                }
                else if (name.ToLower().StartsWith("encod"))
                {
                    _encoding = new CyB(value, _keyword);
                }
                else
                {
                    throw new CRG("rsb:push", "Unknown attribute " + name + ".", _keyword);
                }
            }
        }

        /// <summary>
        /// Executes the reflector.
        /// </summary>
        public void pl(Cpl context)
        {
            context.e();
            context.Qo(_keyword.cgl);
            bool useEvdeFen = false;
            string description = null;
            string title = null;
            Cid previousDescription = null;
            Cid previousTitle = null;
            // Only the value "evdefen", in any case, has an effect; any other encoding value is
            // ignored.
            if (_encoding != null && _encoding.j(context).ToLower().Equals("evdefen"))
            {
                useEvdeFen = true;
            }
            if (_itemName != null)
            {
                // The item name expression is evaluated again for the error message.
                _item = context.b(_itemName.j(context));
                if (_item == null)
                {
                    throw new CRG("rsb:push", "No such item " + _itemName.j(context), _keyword);
                }
            }
            else
            {
                // Without an item attribute, the context's default item from H() is pushed.
                _item = context.H();
            }
            if (_title != null)
            {
                title = _title.j(context);
            }
            // Without a description attribute, the child keywords run with the output redirected
            // into a buffer. Their output becomes the description and is also passed on to the
            // previous stream.
            if (_description == null)
            {
                CRy previousStream = null;
                try
                {
                    Cmd buffer = new Cmd();
                    previousStream = context.Sl();
                    // QI swaps the current stream; the finally block puts the previous one back
                    // even if a child throws.
                    context.QI(buffer);
                    Cid children = _keyword.s();
                    Cis iterator = children.s();
                    while (iterator.Vk())
                    {
                        CjV child = (CjV)iterator.pz();
                        // Children without a reflector are skipped.
                        CRC reflector = (CRC)child.Q;
                        if (reflector != null)
                        {
                            reflector.pl(context);
                        }
                    }
                    byte[] output = buffer.b();
                    // Empty output leaves the description null, so rss:description is left
                    // untouched.
                    if (output.Length > 0)
                    {
                        if (previousStream != null)
                        {
                            // With no previous stream, the captured output is kept only as the
                            // description.
                            previousStream.VU(output);
                        }
                        description = Cji.F(output);
                    }
                }
                catch (System.IO.IOException)
                {
                    // Only IOException is translated here; other exceptions from the children
                    // propagate unchanged.
                    throw new CRG("rsb:push", "Unable to write to the template stream.", _keyword);
                }
                finally
                {
                    context.QI(previousStream);
                    // An empty decoded description is treated like no description, so it does not
                    // replace the item's existing one.
                    if (description != null && description.Equals(""))
                    {
                        description = null;
                    }
                }
            }
            else
            {
                description = _description.j(context);
            }
            if (description != null)
            {
                // The old values are read before being overwritten so that the finally block below
                // can put them back.
                previousDescription = _item.wG("rss:description", false);
                _item.wz("rss:description", description);
            }
            if (title != null)
            {
                previousTitle = _item.wG("rss:title", false);
                _item.wz("rss:title", title);
            }
            if (useEvdeFen)
            {
                // Unlike title and description, this marker is not restored and stays on the item
                // after the push.
                _item.wz("_evdefen_description", "true");
            }
            CyC meta = null;
            if (_meta != null)
            {
                // A meta name that matches no item is skipped without an error.
                meta = context.b(_meta.j(context));
            }
            if (meta != null)
            {
                // Qv is paired with Sg in the finally block, which is called only when Qv ran.
                context.Qv(meta);
            }
            try
            {
                // The item leaves this method through QY, with the temporary title and description
                // still set.
                context.QY(_item);
            }
            finally
            {
                if (description != null)
                {
                    // The values saved before the push are written back, including a null list
                    // when the item had no such attribute before.
                    _item.wz("rss:description", previousDescription);
                }
                if (title != null)
                {
                    _item.wz("rss:title", previousTitle);
                }
                if (meta != null)
                {
                    context.Sg();
                }
            }
        }
    }
    //====================================================================
    // END CLASS
    //====================================================================
}
