/*
 * Receives the items and errors produced while a request runs. It routes them either to a sink
 * given at construction or to a response formatter chosen by format name, and can also collect
 * every item in a list. The first of Kz, h or g starts output. Without a sink this creates the
 * formatter, and once a formatter exists it calls HG on it and sets started. Kz forwards each
 * item, g forwards an error or throws it when there is no formatter, and h finishes after first
 * reporting any error left over from the formatter lookup. CreateFormatter falls back to the RSS
 * formatter and rewrites the format to rss when no formatter is found.
 */
using EvdeFen.ADO;
using EvdeFen.ADO.config;
using EvdeFen.ADO.config.providerconfig;
using EvdeFen.ADO.data;
using EvdeFen.ADO.forms;
using EvdeFen.ADO.formview;
using EvdeFen.ADO.integration;
using EvdeFen.ADO.properties;
using EvdeFen.ADO.version;
using System;
using System.Windows.Forms;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCY : LxN
    {
        /// <summary>
        /// When set, no formatter is created and items are handed to the sink wrapped in LOE
        /// records.
        /// </summary>
        private BU sink = null;
        /// <summary>
        /// Set only once a formatter exists and HG has been called on it, so with a sink it stays
        /// false.
        /// </summary>
        private bool started = false;
        /// <summary>
        /// Error from a custom formatter lookup that failed. h reports it once the fallback RSS
        /// formatter is in place.
        /// </summary>
        private CodedException pendingError = null;
        private LxW formatter = null;
        /// <summary>
        /// Null unless R(true) was called; after that, each item passed to Kz is also kept here.
        /// </summary>
        private LGY collected = null;
        private LOC operation = null;
        public LCY(BU target)
        {
            this.sink = target;
        }
        /// <summary>
        /// Turns collection on with a fresh list. Passing false leaves any existing list as it is.
        /// </summary>
        public void R(bool collect)
        {
            bool skip = !collect;
            if (!skip)
            {
                this.collected = new LGY();
            }
        }
        /// <summary>
        /// Returns the collected list, or null when collection was never turned on.
        /// </summary>
        public LGY b()
        {
            LGY result = this.collected;
            return result;
        }
        /// <summary>
        /// Takes one result item. The first call prepares output; the item is then perhaps copied,
        /// collected, and sent to the sink or the formatter.
        /// </summary>
        public void Kz(LOW context, LVs item)
        {
            LVs inputs;
            string opName;
            LVs copy;
            LVs entry;
            LOE record;
            // With a sink, started never becomes true, so this block runs again for each item,
            // including the operation lookup and the operation.b call.
            bool skip = this.started;
            if (!skip)
            {
                skip = !(this.sink == null);
                if (!skip)
                {
                    this.CreateFormatter(context);
                }
                // The operation named by the inputs' _opname value is looked up in context.I.O and
                // given the inputs through b before any output is written.
                inputs = context.V();
                opName = inputs.vX("_opname", false);
                skip = opName == null;
                if (!skip)
                {
                    this.operation = (LOC)context.I.O.x(opName);
                }
                skip = this.operation == null;
                if (!skip)
                {
                    this.operation.b(inputs);
                }
                // HG receives the context once, before the first item reaches the formatter.
                skip = this.formatter == null;
                if (!skip)
                {
                    this.started = true;
                    this.formatter.HG(context);
                }
            }
            copy = null;
            // When context.I.h is set, LVs.F copies the item before nu("*") is called on the
            // original. The copy keeps the item as it was, while the formatter receives the
            // changed original.
            skip = !context.I.h;
            if (!skip)
            {
                copy = LVs.F(item, false);
                item.nu("*");
            }
            // Without a copy, the collected entry is a new LVs filled from the item by vq. It is
            // flagged with V(true) when item.w() is true and wrapped in an LOE. With a copy, the
            // copy itself is added.
            skip = this.collected == null;
            if (!skip)
            {
                skip = !(copy == null);
                if (!skip)
                {
                    entry = new LVs();
                    skip = !item.w();
                    if (!skip)
                    {
                        entry.V(true);
                    }
                    entry.vq(item, false);
                    record = new LOE(entry);
                    this.collected.Add(record);
                }
                else
                {
                    this.collected.Add(copy);
                }
            }
            // The sink receives an LOE around the original item, or around the copy when one was
            // made. The formatter sees the item only when there is no sink.
            skip = this.sink == null;
            if (!skip)
            {
                skip = !(copy == null);
                if (!skip)
                {
                    record = new LOE(item);
                }
                else
                {
                    record = new LOE(copy);
                }
                this.sink.mI(record);
            }
            else
            {
                // With no sink and no formatter, for example when context.bkg was null, the item
                // goes nowhere except the collected list.
                skip = this.formatter == null;
                if (!skip)
                {
                    this.formatter.Kz(context, item);
                }
            }
        }
        /// <summary>
        /// Starts the formatter if no item was written. It then reports any pending lookup error
        /// through g and lets the formatter close the document with Ha.
        /// </summary>
        public void h(LOW context)
        {
            bool skip = this.started;
            if (!skip)
            {
                skip = !(this.sink == null);
                if (!skip)
                {
                    this.CreateFormatter(context);
                }
                skip = this.formatter == null;
                if (!skip)
                {
                    this.started = true;
                    this.formatter.HG(context);
                }
            }
            // The pending error is reported only when a formatter exists to write it.
            skip = this.pendingError == null || this.formatter == null;
            if (!skip)
            {
                this.g(context, this.pendingError);
            }
            skip = this.formatter == null;
            if (!skip)
            {
                this.formatter.Ha(context);
            }
        }
        /// <summary>
        /// Picks the formatter from context.I.Q with exact, case-sensitive comparisons. It runs
        /// only when no formatter exists yet and context.bkg is set, so nothing is created without
        /// a response output.
        /// </summary>
        private void CreateFormatter(LOW context)
        {
            string format;
            LDZ customFormatter;
            bool skip = this.formatter != null || context.bkg == null;
            if (!skip)
            {
                format = context.I.Q;
                // A null or empty format skips the whole chain and ends in the RSS fallback below.
                skip = format == null || format.Equals("");
                if (!skip)
                {
                    skip = !format.Equals("html");
                    if (!skip)
                    {
                        this.formatter = new LfB();
                    }
                    else
                    {
                        skip = !format.Equals("json");
                        if (!skip)
                        {
                            this.formatter = new LOi();
                        }
                        else
                        {
                            skip = !format.Equals("jsonp");
                            if (!skip)
                            {
                                this.formatter = new LOU();
                            }
                            else
                            {
                                skip = !format.Equals("atom");
                                if (!skip)
                                {
                                    this.formatter = new LxA();
                                }
                                else
                                {
                                    skip = !format.Equals("rss");
                                    if (!skip)
                                    {
                                        this.formatter = new LCE();
                                    }
                                    else
                                    {
                                        // iqy, infoxml, raw_response_bytes, wsdl,
                                        // googlegadgetinfo, phoneinfo and null all get the same
                                        // LOG formatter.
                                        skip = !format.Equals("iqy");
                                        if (!skip)
                                        {
                                            this.formatter = new LOG();
                                        }
                                        else
                                        {
                                            skip = !format.Equals("infoxml");
                                            if (!skip)
                                            {
                                                this.formatter = new LOG();
                                            }
                                            else
                                            {
                                                skip = !format.Equals("raw_response_bytes");
                                                if (!skip)
                                                {
                                                    this.formatter = new LOG();
                                                }
                                                else
                                                {
                                                    skip = !format.Equals("console");
                                                    if (!skip)
                                                    {
                                                        this.formatter = new LVN();
                                                    }
                                                    else
                                                    {
                                                        skip = !format.Equals("dsmetadata");
                                                        if (!skip)
                                                        {
                                                            this.formatter = new LxB();
                                                        }
                                                        else
                                                        {
                                                            skip = !format.Equals("wsdl");
                                                            if (!skip)
                                                            {
                                                                this.formatter = new LOG();
                                                            }
                                                            else
                                                            {
                                                                skip = !format.Equals("googlegadgetinfo");
                                                                if (!skip)
                                                                {
                                                                    this.formatter = new LOG();
                                                                }
                                                                else
                                                                {
                                                                    // csv and tsv share LVA.
                                                                    skip = !format.Equals("csv") && !format.Equals("tsv");
                                                                    if (!skip)
                                                                    {
                                                                        this.formatter = new LVA();
                                                                    }
                                                                    else
                                                                    {
                                                                        skip = !format.Equals("soap");
                                                                        if (!skip)
                                                                        {
                                                                            this.formatter = new LGC();
                                                                        }
                                                                        else
                                                                        {
                                                                            skip = !format.Equals("odata");
                                                                            if (!skip)
                                                                            {
                                                                                this.formatter = new LxY();
                                                                            }
                                                                            else
                                                                            {
                                                                                skip = !format.Equals("odata_json");
                                                                                if (!skip)
                                                                                {
                                                                                    this.formatter = new LxJ();
                                                                                }
                                                                                else
                                                                                {
                                                                                    skip = !format.Equals("dsdefault");
                                                                                    if (!skip)
                                                                                    {
                                                                                        this.formatter = new LxE();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        skip = !format.Equals("dsdefault_json");
                                                                                        if (!skip)
                                                                                        {
                                                                                            this.formatter = new Lxi();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            skip = !format.Equals("odata_action");
                                                                                            if (!skip)
                                                                                            {
                                                                                                this.formatter = new Lxk();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                skip = !format.Equals("odata_action_json");
                                                                                                if (!skip)
                                                                                                {
                                                                                                    this.formatter = new Lxm();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    skip = !format.Equals("phone");
                                                                                                    if (!skip)
                                                                                                    {
                                                                                                        this.formatter = new LCO();
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        skip = !format.Equals("phoneinfo") && !format.Equals("null");
                                                                                                        if (!skip)
                                                                                                        {
                                                                                                            this.formatter = new LOG();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            skip = !format.Equals("sharepoint");
                                                                                                            if (!skip)
                                                                                                            {
                                                                                                                this.formatter = new LxU();
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Any other name is looked up through context.c. An
                                                                                                                // exception from that lookup is treated the same as
                                                                                                                // a formatter that is not found.
                                                                                                                customFormatter = null;
                                                                                                                try
                                                                                                                {
                                                                                                                    customFormatter = context.c(format);
                                                                                                                }
                                                                                                                catch (System.Exception)
                                                                                                                {
                                                                                                                }
                                                                                                                skip = customFormatter == null;
                                                                                                                if (!skip)
                                                                                                                {
                                                                                                                    this.formatter = new LCW(customFormatter);
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // The error is held instead of thrown, so h can
                                                                                                                    // report it through the RSS formatter chosen below.
                                                                                                                    this.pendingError = new CodedException("format", "Feed formatter " + format + " could not be found. Using rss to report error.");
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // When no formatter was chosen, RSS is used and context.I.Q is rewritten to rss.
                // For example, an unknown format "xml" ends up as rss with an error pending.
                skip = !(this.formatter == null);
                if (!skip)
                {
                    this.formatter = new LCE();
                    context.I.Q = "rss";
                }
                // LDC.Fs runs after every choice in this block, the fallback included.
                LDC.Fs(context);
            }
        }
        /// <summary>
        /// Starts output first if needed, then passes the error to the formatter. Without a
        /// formatter, for example when a sink is used, the error is rethrown to the caller.
        /// </summary>
        public void g(LOW context, CodedException error)
        {
            bool skip = this.started;
            if (!skip)
            {
                skip = !(this.sink == null);
                if (!skip)
                {
                    this.CreateFormatter(context);
                }
                skip = this.formatter == null;
                if (!skip)
                {
                    this.started = true;
                    this.formatter.HG(context);
                }
            }
            skip = this.formatter == null;
            if (!skip)
            {
                this.formatter.vu(context, error);
            }
            else
            {
                throw error;
            }
        }
    }
}
