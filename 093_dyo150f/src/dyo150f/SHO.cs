/*
 * Routes a stream of feed items either to an attached Ae sink or to a formatter picked from the
 * requested output format, and can also keep every item in a list. Callers pass each item through
 * Jh, report failures through S, and finish with i. The first of these calls that finds a
 * formatter also calls its qU, guarded by started, so qU runs once. Jh also looks up the operation
 * named by the input's _opname attribute. An unknown format falls back to the rss formatter and
 * stores an error in pendingError, which i reports before the formatter's qd closes the output.
 */
namespace dyo150f {
    internal sealed class SHO : SKw {
        /// <summary>
        /// When set, items are handed to this sink and ResolveFormatter is never called, so
        /// formatter stays null and S rethrows errors instead of formatting them.
        /// </summary>
        private Ae sink;
        /// <summary>
        /// Becomes true only just before formatter.qU runs, so qU is called at most once; while no
        /// formatter exists it stays false and each later call retries the lookup.
        /// </summary>
        private bool started;
        /// <summary>
        /// Set by ResolveFormatter when the named format has no match; i reports it once the
        /// fallback formatter is in place.
        /// </summary>
        private Srj pendingError;
        private SKM formatter;
        /// <summary>
        /// Null until u(true) is called; after that, Jh appends one entry per item.
        /// </summary>
        private SbO collected;
        private Sig operation;

        public SHO(Ae target) {
            this.sink = null;
            this.started = false;
            this.pendingError = null;
            this.formatter = null;
            this.collected = null;
            this.operation = null;
            this.sink = target;
        }

        /// <summary>
        /// Passing true starts a fresh list and drops any earlier one; passing false leaves the
        /// current list, null or not, untouched.
        /// </summary>
        public void u(bool collect) {
            bool skip = !collect;
            if (!skip) {
                this.collected = new SbO();
            }
        }

        /// <summary>
        /// Returns null unless u(true) has been called.
        /// </summary>
        public SbO l() {
            SbO result = this.collected;
            return result;
        }

        public void Jh(SiM context, SPr item) {
            SPr input;
            string opName;
            SPr copy;
            SPr wrapped;
            SiY entry;
            // Startup runs on every call until a formatter has been started, so the operation
            // lookup below also repeats on each call while started is still false.
            bool skip = this.started;
            if (!skip) {
                skip = !(this.sink == null);
                if (!skip) {
                    this.ResolveFormatter(context);
                }
                input = context.G();
                // The operation is found by the _opname attribute of the context's input item,
                // cast to Sig and given that input through A; a missing name leaves operation as
                // it was.
                opName = input.Jr("_opname", false);
                skip = opName == null;
                if (!skip) {
                    this.operation = (Sig)context.B.K.o(opName);
                }
                skip = this.operation == null;
                if (!skip) {
                    this.operation.A(input);
                }
                skip = this.formatter == null;
                if (!skip) {
                    this.started = true;
                    this.formatter.qU(context);
                }
            }
            // When context.B.biy is set, SPr.i(item, false) is called before item.Nq("*") runs on
            // item. That result, not item, is what gets collected and sent to the sink, while the
            // formatter branch below still receives item.
            copy = null;
            skip = !context.B.biy;
            if (!skip) {
                copy = SPr.i(item, false);
                item.Nq("*");
            }
            skip = this.collected == null;
            if (!skip) {
                // Without that result, item is wrapped in a new SPr, which gets n(true) only when
                // item.u() is true and takes item's content through JI, and is then boxed in SiY.
                // With the result, the SPr is added directly, unboxed.
                skip = !(copy == null);
                if (!skip) {
                    wrapped = new SPr();
                    skip = !item.u();
                    if (!skip) {
                        wrapped.n(true);
                    }
                    wrapped.JI(item, false);
                    entry = new SiY(wrapped);
                    this.collected.Add(entry);
                } else {
                    this.collected.Add(copy);
                }
            }
            // Sink and formatter are exclusive: when a sink is present, the formatter's Jh is
            // never called for the item.
            skip = this.sink == null;
            if (!skip) {
                entry = null;
                skip = !(copy == null);
                if (!skip) {
                    entry = new SiY(item);
                } else {
                    entry = new SiY(copy);
                }
                this.sink.aO(entry);
            } else {
                skip = this.formatter == null;
                if (!skip) {
                    this.formatter.Jh(context, item);
                }
            }
        }

        /// <summary>
        /// Closes the output: it starts the formatter if nothing has yet, writes any pending format
        /// error through S, then calls qd. Example: a format abc that matches no name and does not
        /// resolve through context.G leaves SHY as the formatter and pendingError set, so the
        /// output carries the error before it is closed. With a sink attached nothing happens here,
        /// because formatter stays null.
        /// </summary>
        public void i(SiM context) {
            bool skip = this.started;
            if (!skip) {
                skip = !(this.sink == null);
                if (!skip) {
                    this.ResolveFormatter(context);
                }
                skip = this.formatter == null;
                if (!skip) {
                    this.started = true;
                    this.formatter.qU(context);
                }
            }
            skip = this.pendingError == null || this.formatter == null;
            if (!skip) {
                this.S(context, this.pendingError);
            }
            skip = this.formatter == null;
            if (!skip) {
                this.formatter.qd(context);
            }
        }

        /// <summary>
        /// Runs only while no formatter exists and the context has an output (bof); otherwise it
        /// does nothing, and callers treat a still-null formatter as not started. The format name
        /// comes from context.B.r and is compared case-sensitively with String.Equals, so RSS does
        /// not match rss and goes on to the custom lookup.
        /// </summary>
        private void ResolveFormatter(SiM context) {
            string format;
            SKb custom;
            bool skip = this.formatter != null || context.bof == null;
            if (!skip) {
                format = context.B.r;
                // A null or empty format skips every name test and ends in the rss fallback below
                // without recording an error.
                skip = format == null || format.Equals("");
                if (!skip) {
                    skip = !format.Equals("html");
                    if (!skip) {
                        this.formatter = new Sit();
                    } else {
                        skip = !format.Equals("json");
                        if (!skip) {
                            this.formatter = new SiZ();
                        } else {
                            skip = !format.Equals("jsonp");
                            if (!skip) {
                                this.formatter = new SHe();
                            } else {
                                skip = !format.Equals("atom");
                                if (!skip) {
                                    this.formatter = new SrK();
                                } else {
                                    skip = !format.Equals("rss");
                                    if (!skip) {
                                        this.formatter = new SHY();
                                    } else {
                                        // iqy, infoxml, raw_response_bytes, wsdl,
                                        // googlegadgetinfo, phoneinfo and the literal string null
                                        // all map to Sin.
                                        skip = !format.Equals("iqy");
                                        if (!skip) {
                                            this.formatter = new Sin();
                                        } else {
                                            skip = !format.Equals("infoxml");
                                            if (!skip) {
                                                this.formatter = new Sin();
                                            } else {
                                                skip = !format.Equals("raw_response_bytes");
                                                if (!skip) {
                                                    this.formatter = new Sin();
                                                } else {
                                                    skip = !format.Equals("console");
                                                    if (!skip) {
                                                        this.formatter = new Srw();
                                                    } else {
                                                        skip = !format.Equals("dsmetadata");
                                                        if (!skip) {
                                                            this.formatter = new Srt();
                                                        } else {
                                                            skip = !format.Equals("wsdl");
                                                            if (!skip) {
                                                                this.formatter = new Sin();
                                                            } else {
                                                                skip = !format.Equals("googlegadgetinfo");
                                                                if (!skip) {
                                                                    this.formatter = new Sin();
                                                                } else {
                                                                    // csv and tsv share the SPK formatter.
                                                                    skip = !format.Equals("csv") && !format.Equals("tsv");
                                                                    if (!skip) {
                                                                        this.formatter = new SPK();
                                                                    } else {
                                                                        skip = !format.Equals("soap");
                                                                        if (!skip) {
                                                                            this.formatter = new Sbg();
                                                                        } else {
                                                                            skip = !format.Equals("odata");
                                                                            if (!skip) {
                                                                                this.formatter = new SKO();
                                                                            } else {
                                                                                skip = !format.Equals("odata_json");
                                                                                if (!skip) {
                                                                                    this.formatter = new SKj();
                                                                                } else {
                                                                                    skip = !format.Equals("dsdefault");
                                                                                    if (!skip) {
                                                                                        this.formatter = new SKY();
                                                                                    } else {
                                                                                        skip = !format.Equals("dsdefault_json");
                                                                                        if (!skip) {
                                                                                            this.formatter = new SKZ();
                                                                                        } else {
                                                                                            skip = !format.Equals("odata_action");
                                                                                            if (!skip) {
                                                                                                this.formatter = new SKA();
                                                                                            } else {
                                                                                                skip = !format.Equals("odata_action_json");
                                                                                                if (!skip) {
                                                                                                    this.formatter = new SKv();
                                                                                                } else {
                                                                                                    skip = !format.Equals("phone");
                                                                                                    if (!skip) {
                                                                                                        this.formatter = new SHL();
                                                                                                    } else {
                                                                                                        skip = !format.Equals("phoneinfo") && !format.Equals("null");
                                                                                                        if (!skip) {
                                                                                                            this.formatter = new Sin();
                                                                                                        } else {
                                                                                                            skip = !format.Equals("sharepoint");
                                                                                                            if (!skip) {
                                                                                                                this.formatter = new Sre();
                                                                                                            } else {
                                                                                                                // Any other name is looked up through context.G, and
                                                                                                                // an exception from that lookup is swallowed and
                                                                                                                // treated as no result. A found SKb is wrapped in
                                                                                                                // SHM; otherwise the failure is kept in pendingError
                                                                                                                // and later written through the rss formatter.
                                                                                                                custom = null;
                                                                                                                try {
                                                                                                                    custom = context.G(format);
                                                                                                                } catch (System.Exception) {
                                                                                                                }
                                                                                                                skip = custom == null;
                                                                                                                if (!skip) {
                                                                                                                    this.formatter = new SHM(custom);
                                                                                                                } else {
                                                                                                                    this.pendingError = new Srj("format", "Feed formatter " + format + " could not be found. Using rss to report error.");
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
                // Whenever no formatter was chosen, rss is used and context.B.r is rewritten to
                // rss, so code that reads the format afterwards sees what is actually produced.
                skip = !(this.formatter == null);
                if (!skip) {
                    this.formatter = new SHY();
                    context.B.r = "rss";
                }
                // Called once per resolution, after the formatter and any rewritten format are in
                // place.
                Stg.Xn(context);
            }
        }

        /// <summary>
        /// Starts the formatter if needed and passes the error to its Ja. With no formatter (a sink
        /// is attached, or the context has no output) the error is thrown to the caller instead.
        /// </summary>
        public void S(SiM context, Srj error) {
            bool skip = this.started;
            if (!skip) {
                skip = !(this.sink == null);
                if (!skip) {
                    this.ResolveFormatter(context);
                }
                skip = this.formatter == null;
                if (!skip) {
                    this.started = true;
                    this.formatter.qU(context);
                }
            }
            skip = this.formatter == null;
            if (!skip) {
                this.formatter.Ja(context, error);
            } else {
                throw error;
            }
        }
    }
}
