/*
 * Turns a stream of JSON tokens into key paths written through E.R, keeping the current path in
 * KeyPath as containers open and close. ProcessStructure extends KeyPath and pushes a container's
 * path onto PendingKeys when drc.Y() exceeds E.p().Length. While PendingKeys.M() is false,
 * BufferValue feeds token text into ValueBuffer. CloseStructure writes a pushed container through
 * WriteElement once its close leaves PendingKeys.U() true. DepthLimit bounds which drl indexes are
 * added to paths, and RecordsTypes makes KeyTypes pair each pushed path with "object" or "array".
 */
using System;
namespace App.Failures
{
    #pragma warning disable 1591
    internal class JsonStreamFlatten : JsonStreamBase
    {
        /// <summary>
        /// Current position path, built from drb in the constructor. KeySegments is its p() result,
        /// and OnEnabledChanged forwards to its T().
        /// </summary>
        protected internal JsonPathBuilder KeyPath;

        protected internal TextBuilder KeySegments;

        /// <summary>
        /// A value of 0 means HasDepthLimit is false. WithinDepth accepts an index only if
        /// DepthLimit is negative or the index is below it.
        /// </summary>
        protected internal int DepthLimit = 0;

        /// <summary>
        /// While true, ProcessStructure does not push o containers onto PendingKeys.
        /// </summary>
        protected internal bool IsTopLevel = true;

        /// <summary>
        /// When set, each path that ProcessStructure pushes is paired in KeyTypes with "object" or
        /// "array".
        /// </summary>
        protected internal bool RecordsTypes = false;

        /// <summary>
        /// Container paths pushed by ProcessStructure. CloseStructure writes the top path with
        /// PendingKeys.K() when a close leaves PendingKeys.U() true.
        /// </summary>
        protected internal KeyStack PendingKeys = new KeyStack();

        /// <summary>
        /// Text fed in by BufferValue. CloseStructure passes it to PendingKeys.p and resets it with
        /// x(0) in its finally block.
        /// </summary>
        protected internal TextBuilder ValueBuffer = new TextBuilder();

        protected internal OrderedMap<string, string> KeyTypes = new OrderedMap<string, string>();

        public JsonStreamFlatten(IOperationContext a)
        : base(a)
        {
            KeyPath = new JsonPathBuilder(drb);
            KeySegments = KeyPath.p();
            E.F(true);
        }

        public override OrderedMap<string, string> GetResultMap()
        {
            OrderedMap<string, string> a = E.q();
            return a;
        }

        /// <summary>
        /// Every call throws ExcelException, whose message names the streams that accept an
        /// ElementMap.
        /// </summary>
        public override void RejectElementMapping(ElementMap a)
        {
            throw new ExcelException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }

        public override void OnEnabledChanged(bool a)
        {
            base.OnEnabledChanged(a);
            KeyPath.T(a);
        }

        /// <summary>
        /// Text is buffered only while PendingKeys.M() is false. Exceptions from the stack or the
        /// buffer are stored in dqt, not thrown.
        /// </summary>
        public override void BufferValue(string a)
        {
            base.BufferValue(a);
            try
            {
                bool f = PendingKeys.M();
                if (!f)
                {
                    ValueBuffer.Bn(a);
                }
            }
            catch (System.Exception e)
            {
                dqt = e;
            }
        }

        /// <summary>
        /// Nothing happens unless E.T() holds. Nothing happens either when H and drn are set and
        /// drc.Y() equals E.p().Length. With PendingKeys.M() true, a container with drc.Y() above
        /// E.p().Length is pushed. With PendingKeys.M() false, KeyPath itself is extended and a
        /// nested container may be pushed as well. The final step hands c(drl.R() - 2, null) to
        /// PendingKeys.a for drn or to PendingKeys.e for o.
        /// </summary>
        public override void ProcessStructure(string a)
        {
            bool n = dqt != null;
            if (!n)
            {
                base.ProcessStructure(a);
                a = wH(a);
                n = E.T();
                if (!n)
                {
                    return;
                }

                n = !H || !drn || !(drc.Y() == E.p().Length);
                if (!n)
                {
                    return;
                }

                try
                {
                    n = !PendingKeys.M();
                    if (!n)
                    {
                        // An o container is pushed only when IsTopLevel is false. Otherwise a drn
                        // container is pushed and may also feed KeyPath.
                        n = !o || IsTopLevel;
                        if (!n)
                        {
                            n = drc.Y() <= E.p().Length;
                            if (!n)
                            {
                                string f = drc.ToString();
                                PendingKeys.M(f);
                                n = !RecordsTypes;
                                if (!n)
                                {
                                    KeyTypes.Qr(f, "object");
                                }
                            }
                        }
                        else
                        {
                            n = !drn;
                            if (!n)
                            {
                                n = drc.Y() <= E.p().Length;
                                if (!n)
                                {
                                    string f = drc.ToString();
                                    PendingKeys.M(f);
                                    n = !RecordsTypes;
                                    if (!n)
                                    {
                                        KeyTypes.Qr(f, "array");
                                    }

                                    // With a depth limit, KeyPath gets c(drl.R() - 2, null)
                                    // through U when KeyPath.Y() is positive. Otherwise it is
                                    // reset with h(f).
                                    n = !HasDepthLimit();
                                    if (!n)
                                    {
                                        n = KeyPath.Y() <= 0;
                                        if (!n)
                                        {
                                            KeyPath.U(c(drl.R() - 2, null));
                                        }
                                        else
                                        {
                                            KeyPath.h(f);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With PendingKeys.M() false, KeyPath is touched only when KeyPath.Y() is
                        // positive.
                        n = KeyPath.Y() <= 0;
                        if (!n)
                        {
                            n = !drn && !o;
                            if (!n)
                            {
                                int f;
                                // Walks back from the second-to-last drl entry while JsonHelpers.d
                                // holds. For example, with drl.R() at 5, f starts at 3 and becomes
                                // 2 if JsonHelpers.d(drl, 3) is true.
                                f = drl.R() - 2;
                                while (JsonHelpers.d(drl, f))
                                {
                                    f--;
                                }

                                // Within the depth limit, an entry whose N is "[" adds its index
                                // b(f) to KeyPath and any other entry goes through L(). Beyond the
                                // limit, KeyPath.j() runs and nothing is pushed.
                                n = !WithinDepth(drl.b(f));
                                if (!n)
                                {
                                    n = !drl.N(f).Equals("[");
                                    if (!n)
                                    {
                                        KeyPath.d(drl.b(f));
                                    }
                                    else
                                    {
                                        KeyPath.L();
                                    }

                                    // New paths are pushed only while PendingKeys.a() is below 2.
                                    // An o container needs IsTopLevel false, and a drn container
                                    // needs a depth limit.
                                    n = PendingKeys.a() >= 2;
                                    if (!n)
                                    {
                                        n = !o || IsTopLevel;
                                        if (!n)
                                        {
                                            string k = KeyPath.ToString();
                                            PendingKeys.M(k);
                                            n = !RecordsTypes;
                                            if (!n)
                                            {
                                                KeyTypes.Qr(k, "object");
                                            }
                                        }
                                        else
                                        {
                                            n = !drn || !HasDepthLimit();
                                            if (!n)
                                            {
                                                string k = KeyPath.ToString();
                                                PendingKeys.M(k);
                                                n = !RecordsTypes;
                                                if (!n)
                                                {
                                                    KeyTypes.Qr(k, "array");
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    KeyPath.j();
                                }
                            }
                            else
                            {
                                // Tokens that are neither drn nor o are appended to KeyPath with
                                // U(a).
                                KeyPath.U(a);
                            }
                        }
                    }

                    n = PendingKeys.M();
                    if (!n)
                    {
                        n = !drn;
                        if (!n)
                        {
                            PendingKeys.a(c(drl.R() - 2, null));
                        }
                        else
                        {
                            n = !o;
                            if (!n)
                            {
                                PendingKeys.e(c(drl.R() - 2, null));
                            }
                        }
                    }
                }
                catch (System.Exception k)
                {
                    dqt = k;
                }
            }
        }

        /// <summary>
        /// For ] or } with PendingKeys.M() false, the close step runs, and the top path is written
        /// with PendingKeys.K() if PendingKeys.U() holds; ] also clears drh. Other tokens write
        /// KeyPath with dra and then pass f and the buffered text to PendingKeys.p. A TU token
        /// first adds the last drl index within depth. Exceptions go to dqt.
        /// </summary>
        public override void CloseStructure(string a)
        {
            try
            {
                string f = wH(a);
                bool k = StringHelpers.TU(f);
                bool n = PendingKeys.M();
                if (!n)
                {
                    n = !f.Equals("]");
                    if (!n)
                    {
                        PendingKeys.x();
                        n = !PendingKeys.U();
                        if (!n)
                        {
                            WriteElement(PendingKeys.R(), PendingKeys.K());
                            PendingKeys.e();
                            drh = false;
                        }
                    }
                    else
                    {
                        n = !f.Equals("}");
                        if (!n)
                        {
                            PendingKeys.h();
                            n = !PendingKeys.U();
                            if (!n)
                            {
                                WriteElement(PendingKeys.R(), PendingKeys.K());
                                PendingKeys.e();
                            }
                        }
                        else
                        {
                            // Other tokens are ignored when TU(f) is false and drl.U() is 0 or 1.
                            n = !k && (drl.U() == 0 || drl.U() == 1);
                            if (!n)
                            {
                                // KeyPath is written only when PendingKeys.a() is below 2 and
                                // KeyPath.Y() is positive. The PendingKeys.p step below runs
                                // either way.
                                n = PendingKeys.a() >= 2 || (KeyPath.Y() <= 0);
                                if (!n)
                                {
                                    n = !k;
                                    if (!n)
                                    {
                                        int i = drl.b(drl.R() - 1);
                                        n = !WithinDepth(i);
                                        if (!n)
                                        {
                                            KeyPath.d(i);
                                            WriteElement(KeyPath.ToString(), dra);
                                            KeyPath.U();
                                        }
                                    }
                                    else
                                    {
                                        WriteElement(KeyPath.ToString(), dra);
                                    }
                                }

                                n = PendingKeys.U();
                                if (!n)
                                {
                                    PendingKeys.p(f, ValueBuffer.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With PendingKeys.M() true, only a TU token with drc.Y() equal to
                    // E.p().Length is written: drc plus the last drl index, and only within depth.
                    n = !k || !(drc.Y() == E.p().Length);
                    if (!n)
                    {
                        int i = drl.b(drl.R() - 1);
                        n = !WithinDepth(i);
                        if (!n)
                        {
                            drc.d(i);
                            WriteElement(drc.ToString(), dra);
                            drc.U();
                        }
                    }
                }

                // A non-TU token calls KeyPath.U() after any write above has read KeyPath, and
                // before the base handler.
                n = k;
                if (!n)
                {
                    KeyPath.U();
                }

                base.CloseStructure(a);
            }
            catch (System.Exception e)
            {
                dqt = e;
            }
            finally
            {
                // This runs even after a caught exception, so the next close starts from a reset
                // buffer.
                ValueBuffer.x(0);
            }
        }

        /// <summary>
        /// When v is false, TU(p) is false and JsonPathBuilder.U(p, drc) holds, dra is copied into
        /// dri. Separately, with E.T() and PendingKeys.M() true, drc and dra go straight to E.R.
        /// This bypasses WriteElement, so an override of WriteElement does not see these writes.
        /// </summary>
        protected internal override void EmitStructureKey(string a)
        {
            string f = drc.ToString();
            bool k = v || StringHelpers.TU(p) || !JsonPathBuilder.U(p, f);
            if (!k)
            {
                dri = dra;
            }

            k = !E.T() || !PendingKeys.M();
            if (!k)
            {
                E.R(f, dra);
            }
        }

        /// <summary>
        /// CloseStructure sends all its writes here, and the default passes both arguments to E.R
        /// unchanged.
        /// </summary>
        protected internal virtual void WriteElement(string a, string f)
        {
            E.R(a, f);
        }

        /// <summary>
        /// True for any nonzero DepthLimit, including a negative one, which WithinDepth treats as
        /// unlimited.
        /// </summary>
        private bool HasDepthLimit()
        {
            bool a = DepthLimit != 0;
            return a;
        }

        /// <summary>
        /// With DepthLimit 3, indexes 0, 1 and 2 pass and 3 fails. With -1 every index passes. With
        /// 0 no non-negative index passes.
        /// </summary>
        private bool WithinDepth(int a)
        {
            bool f = DepthLimit < 0 || a < DepthLimit;
            return f;
        }
    }
}
