/*
 * Follows containers whose paths are keys of G while tokens stream past, on top of the indexed
 * stream. ScanKeyFlags, when dre is set, fills remainingKeys from G's cursor and switches tracking
 * on. ProcessValue pushes matching container paths onto keyStack. ProcessEndToken acts on the top
 * entry when a ] or } arrives, writing it through E.N, or into dri when it is the path that
 * started a capture. EmitPendingKey removes emitted keys from remainingKeys and switches tracking
 * off once none are left. StorePendingName, ProcessValue and ProcessEndToken store caught
 * exceptions in dqt and skip all work while dqt is set.
 */
using System;
using System.Collections.Generic;
namespace App.Failures
{
    #pragma warning disable 1591

    internal class JsonStreamAggregates : JsonStreamIndexed
    {
        /// <summary>
        /// Lets ProcessValue go on to key tracking even when E.T() is false.
        /// </summary>
        private bool alwaysTrack = false;

        /// <summary>
        /// When true, EmitPendingKey leaves remainingKeys untouched and goes straight to the base
        /// call.
        /// </summary>
        private bool keepPending = false;

        /// <summary>
        /// Gates the tracking block in ProcessValue and the countdown in EmitPendingKey.
        /// ScanKeyFlags sets it from dre, ProcessValue sets it again when a capture starts, and
        /// EmitPendingKey clears it when remainingKeys runs out.
        /// </summary>
        private bool trackingKeys = false;

        /// <summary>
        /// Set when ProcessValue pushes the path that matches p. The matching close in
        /// ProcessEndToken sends keyStack.K() to dri instead of E.N, then clears this flag.
        /// </summary>
        private bool capturingPath = false;

        /// <summary>
        /// Keys of G not yet removed by EmitPendingKey. ProcessValue sets it to null whenever it
        /// pushes a path, which ends the countdown.
        /// </summary>
        private ElementMap remainingKeys = null;

        /// <summary>
        /// Container paths pushed by ProcessValue and handled by ProcessEndToken. StorePendingName
        /// also reads it.
        /// </summary>
        private KeyStack keyStack = new KeyStack();

        /// <summary>
        /// Name kept by StorePendingName while keyStack.M() is false. ProcessEndToken passes it to
        /// keyStack.p with the next plain token, and its finally block resets it to null.
        /// </summary>
        private string pendingName = null;

        /// <summary>
        /// True only while ProcessEndToken's base call runs after keyStack.p received a token;
        /// EmitPendingKey reads it to choose the array-index branch.
        /// </summary>
        internal bool IsPairPending = false;

        public JsonStreamAggregates(IOperationContext a)
        : base(a)
        {
        }

        /// <summary>
        /// The base call runs first, so EndsWithArray and HasArrayKeys are already set when
        /// tracking starts. With dre set, each key from G's cursor goes into remainingKeys with an
        /// empty value and tracking is switched on. Otherwise tracking is switched off and any
        /// earlier remainingKeys is left as it was.
        /// </summary>
        public override void ScanKeyFlags(ElementMap a)
        {
            base.ScanKeyFlags(a);
            bool k = !dre;
            if (!k)
            {
                remainingKeys = new ElementMap(G.b());
                DictionaryCursor n = G.F();
                while (n.Zm())
                {
                    string f = (string)n.BZ();
                    remainingKeys.h(f, "");
                }

                trackingKeys = true;
            }
            else
            {
                trackingKeys = false;
            }
        }

        /// <summary>
        /// The base handler runs outside the try, so only the keyStack check below stores its
        /// exception in dqt. The name is kept only while keyStack.M() is false; otherwise
        /// pendingName keeps its old value.
        /// </summary>
        public override void StorePendingName(string a)
        {
            bool k = dqt != null;
            if (!k)
            {
                base.StorePendingName(a);
                try
                {
                    k = keyStack.M();
                    if (!k)
                    {
                        pendingName = a;
                    }
                }
                catch (System.Exception f)
                {
                    dqt = f;
                }
            }
        }

        /// <summary>
        /// The indexed base runs first, so any MainPath or AuxPath move it makes is visible below.
        /// A path is pushed in three cases. The first is the capture start that matches p. The
        /// second is a G key equal to drc, or that key with JsonHelpers.dqr appended. The third is
        /// the MainPath or AuxPath form when HasArrayKeys is set.
        /// </summary>
        public override void ProcessValue(string a)
        {
            bool n = dqt != null;
            if (!n)
            {
                base.ProcessValue(a);
                a = wH(a);
                string k = drc.ToString();
                // A capture starts when v is false, StringHelpers.TU(p) is false, the token is drn
                // or o, and JsonPathBuilder.U(p, k) holds. Pushing k and setting both flags routes
                // this container's later close to dri.
                n = v || StringHelpers.TU(p) || (!drn && !o) || !JsonPathBuilder.U(p, k);
                if (!n)
                {
                    keyStack.M(k);
                    trackingKeys = true;
                    capturingPath = true;
                }
                else
                {
                    // Any other token returns early unless E.T() or alwaysTrack holds.
                    n = base.E.T() || alwaysTrack;
                    if (!n)
                    {
                        return;
                    }

                    // It also returns when drn is set, drc.Y() equals E.p().Length and
                    // JsonHelpers.d is false for the last drl entry.
                    n = !drn || drc.Y() != base.E.p().Length || JsonHelpers.d(drl, drl.R() - 1);
                    if (!n)
                    {
                        return;
                    }
                }

                try
                {
                    n = !trackingKeys;
                    if (!n)
                    {
                        // Only a drn or o token can add a tracked path.
                        n = !drn && !o;
                        if (!n)
                        {
                            k = drc.ToString();
                            n = !G.ContainsKey(k);
                            if (!n)
                            {
                                // The push is skipped when keyStack.M() is false and its top entry
                                // already starts with k, so k is not stacked again under that
                                // entry.
                                n = !keyStack.M() && keyStack.R().StartsWith(k);
                                if (!n)
                                {
                                    keyStack.M(k);
                                    // Clearing remainingKeys here stops EmitPendingKey's countdown
                                    // once a path is being collected.
                                    remainingKeys = null;
                                }
                            }
                            else
                            {
                                // When G lacks k itself, k + "/" + JsonHelpers.dqr is pushed only
                                // if keyStack.M() is true, the token is o or JsonHelpers.d holds
                                // for the last drl entry, and G contains that form.
                                n = !keyStack.M() || (!o && !JsonHelpers.d(drl, drl.R() - 1)) || !G.ContainsKey(k + "/" + JsonHelpers.dqr);
                                if (!n)
                                {
                                    k = k + "/" + JsonHelpers.dqr;
                                    keyStack.M(k);
                                    remainingKeys = null;
                                }
                            }

                            // With HasArrayKeys, the MainPath and AuxPath strings are tried too.
                            // Each is pushed when G contains it, unless keyStack.M() is false and
                            // JsonPathBuilder.U(top, path) already holds.
                            n = !HasArrayKeys;
                            if (!n)
                            {
                                string f = MainPath.ToString();
                                n = !G.ContainsKey(f);
                                if (!n)
                                {
                                    n = !keyStack.M() && JsonPathBuilder.U(keyStack.R(), f);
                                    if (!n)
                                    {
                                        keyStack.M(f);
                                        remainingKeys = null;
                                    }
                                }

                                f = AuxPath.ToString();
                                n = !G.ContainsKey(f);
                                if (!n)
                                {
                                    n = !keyStack.M() && JsonPathBuilder.U(keyStack.R(), f);
                                    if (!n)
                                    {
                                        keyStack.M(f);
                                        remainingKeys = null;
                                    }
                                }
                            }
                        }

                        n = keyStack.M();
                        if (!n)
                        {
                            n = !drn;
                            if (!n)
                            {
                                keyStack.a(c(drl.R() - 2, null));
                            }
                            else
                            {
                                n = !o;
                                if (!n)
                                {
                                    keyStack.e(c(drl.R() - 2, null));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception t)
                {
                    dqt = t;
                }
            }
        }

        /// <summary>
        /// A ] or } runs the close step on keyStack, and ] also clears drh. If keyStack.U() then
        /// holds, the top path either finishes a capture into dri or goes to E.N with G.d(path) and
        /// keyStack.K(), and keyStack.e() follows. Other tokens may go to keyStack.p with
        /// pendingName.
        /// </summary>
        public override void ProcessEndToken(string a)
        {
            bool n = dqt != null;
            if (!n)
            {
                string f = wH(a);
                try
                {
                    n = keyStack.M();
                    if (!n)
                    {
                        n = !f.Equals("]");
                        if (!n)
                        {
                            keyStack.x();
                            n = !keyStack.U();
                            if (!n)
                            {
                                n = !capturingPath || !JsonPathBuilder.U(p, keyStack.R());
                                if (!n)
                                {
                                    dri = keyStack.K();
                                    capturingPath = false;
                                }
                                else
                                {
                                    base.E.N(keyStack.R(), (string)G.d(keyStack.R()), keyStack.K());
                                }

                                keyStack.e();
                                drh = false;
                            }
                        }
                        else
                        {
                            n = !f.Equals("}");
                            if (!n)
                            {
                                keyStack.h();
                                n = !keyStack.U();
                                if (!n)
                                {
                                    n = !capturingPath || !JsonPathBuilder.U(p, keyStack.R());
                                    if (!n)
                                    {
                                        dri = keyStack.K();
                                        capturingPath = false;
                                    }
                                    else
                                    {
                                        base.E.N(keyStack.R(), (string)G.d(keyStack.R()), keyStack.K());
                                    }

                                    keyStack.e();
                                }
                            }
                            else
                            {
                                // These other tokens are skipped when TU(f) is false and drl.U()
                                // is 0 or 1, and also when keyStack.U() holds.
                                n = !StringHelpers.TU(f) && (drl.U() == 0 || drl.U() == 1);
                                if (!n)
                                {
                                    n = keyStack.U();
                                    if (!n)
                                    {
                                        keyStack.p(f, pendingName);
                                        IsPairPending = true;
                                    }
                                }
                            }
                        }
                    }

                    // The base handler runs after keyStack is updated. Any EmitPendingKey reached
                    // from it sees IsPairPending. The finally block clears both pair fields
                    // whether or not the call threw.
                    base.ProcessEndToken(a);
                }
                catch (System.Exception k)
                {
                    dqt = k;
                }
                finally
                {
                    pendingName = null;
                    IsPairPending = false;
                }
            }
        }

        /// <summary>
        /// When IsPairPending and TU(a) both hold, only the array-index forms are tried, and only
        /// if EndsWithArray is set. For MainPath and then AuxPath, the last drl index is appended,
        /// the string is read and U() is called. Each form that G contains goes to E.N with dra.
        /// The base handler is not called on this branch. Otherwise emitted keys are removed from
        /// remainingKeys before the base handler runs.
        /// </summary>
        protected internal override void EmitPendingKey(string a)
        {
            bool z = !IsPairPending || !StringHelpers.TU(a);
            if (!z)
            {
                z = !EndsWithArray;
                if (!z)
                {
                    int f = drl.R() - 1;
                    MainPath.d(drl.b(f));
                    string k = MainPath.ToString();
                    MainPath.U();
                    z = !G.ContainsKey(k);
                    if (!z)
                    {
                        base.E.N(k, (string)G.d(k), dra);
                    }

                    f = drl.R() - 1;
                    AuxPath.d(drl.b(f));
                    string n = AuxPath.ToString();
                    AuxPath.U();
                    z = !G.ContainsKey(n);
                    if (!z)
                    {
                        base.E.N(n, (string)G.d(n), dra);
                    }
                }
            }
            else
            {
                // The countdown is skipped when keepPending is set, tracking is off, or
                // remainingKeys is null or its b() is not above 0.
                bool t = keepPending || !trackingKeys || remainingKeys == null || !(remainingKeys.b() > 0);
                if (!t)
                {
                    string f = drc.ToString();
                    t = !remainingKeys.ContainsKey(f);
                    if (!t)
                    {
                        remainingKeys.Remove(f);
                    }

                    t = !HasArrayKeys;
                    if (!t)
                    {
                        string k = MainPath.ToString();
                        t = !remainingKeys.ContainsKey(k);
                        if (!t)
                        {
                            remainingKeys.Remove(k);
                        }

                        string n = AuxPath.ToString();
                        t = !remainingKeys.ContainsKey(n);
                        if (!t)
                        {
                            remainingKeys.Remove(n);
                        }
                    }

                    // Once remainingKeys.b() reaches 0, tracking ends, so ProcessValue no longer
                    // pushes G keys.
                    t = !(remainingKeys.b() == 0);
                    if (!t)
                    {
                        remainingKeys = null;
                        trackingKeys = false;
                    }
                }

                base.EmitPendingKey(a);
            }
        }
    }
}
