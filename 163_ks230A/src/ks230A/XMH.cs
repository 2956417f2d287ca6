/*
 * Turns a function call into an expression node that evaluates it row by row. AS prepares the
 * arguments and Mu picks a nested evaluator from the function name. SQ binds that evaluator to one
 * state slot in an XMM collection. Each AG call evaluates the arguments and hands them to the
 * evaluator's k, which changes the state object in place. Ar then finishes the stored state
 * through the evaluator's W and AI. A '*' argument is rewritten to an integer literal and is
 * accepted by only two evaluators.
 */
using System;
using ks80B.Xau;
using ks8BA;
using ks9F2;
using ks37D;
using ks37D.XPO;
using ks1A1.XRM;
using ks1A1.Xat;
using ks2B7;

namespace ks230A
{
    /// <summary>
    /// The function node is also a column: Mc, wK, wh and wN give it column metadata, an index, an
    /// ordinal and a display name.
    /// </summary>
    internal class XMH : XMu, XMS, XMy, XMi, XMv, XMP
    {
        /// <summary>
        /// Base evaluator. t must run before k or W, because t fixes the slot index and the state
        /// object that k passes to V. k returns V's result but never reassigns accumulator, so V
        /// has to change the state object itself; every V shown returns the state it was given.
        /// </summary>
        public abstract class ug
        {
            private Xoe context;
            private Pzi columnInfo;
            /// <summary>
            /// Set only by t; the object that every later k call hands to V.
            /// </summary>
            private XMC accumulator;
            /// <summary>
            /// Slot that W reads back from the collection; W fetches by this index instead of
            /// reusing accumulator.
            /// </summary>
            private int accumulatorIndex;
            /// <summary>
            /// Called from k with the bound state, the value, the extra argument values from AJ,
            /// and the position, flag and total that k received.
            /// </summary>
            public abstract XMP V(XMC p0, XMP p1, PjN<XMP> p2, int p3, bool p4, int p5);

            /// <summary>
            /// Shared failure for evaluators that need an order node; gJ, gA and gk call it from ux
            /// when order is null.
            /// </summary>
            protected static void P(string functionName)
            {
                throw new System.Exception("ORDER BY is mandated in the OVER clause for the function " + functionName + ".");
            }

            protected ug(Pzi columnInfo, Xoe context)
            {
                this.columnInfo = columnInfo;
                this.context = context;
            }

            /// <summary>
            /// Validation hook given the function name and the argument, partition and order nodes;
            /// the base accepts anything.
            /// </summary>
            public virtual void ux(string functionName, XMi argument, XMi partition, XMi order)
            {
            }

            protected Xoe R()
            {
                Xoe result = context;
                return result;
            }

            /// <summary>
            /// Finishing step applied by W. The base returns the state unchanged, while ul and its
            /// subclasses overwrite the stored value here.
            /// </summary>
            public virtual XMP AI(XMC state)
            {
                XMP result = state;
                return result;
            }

            /// <summary>
            /// Reuses the state at index when the collection already has that many entries;
            /// otherwise returns a new Xad(null), which this method does not add to states.
            /// </summary>
            public virtual XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new Xad(null) : (XMC)(object)states.Jw(index);
                return result;
            }

            /// <summary>
            /// When the value is null or its wc() is true, V is skipped and the bound state is
            /// returned untouched, so values reaching V through k are never null. AG relies on this
            /// when argument evaluation is off.
            /// </summary>
            public XMP k(XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP result;
                bool hasValue = value != null && !value.wc();
                if (!hasValue)
                {
                    result = accumulator;
                }
                else
                {
                    result = V(accumulator, value, extraValues, position, flag, total);
                }

                return result;
            }

            public XMP W(XMM states)
            {
                // The entry is cast to XMC, so the slot must hold an XMC-derived state.
                XMC state = (XMC)(object)states.Jw(accumulatorIndex);
                XMP result = AI(state);
                return result;
            }

            /// <summary>
            /// Result type code: columnInfo.U() when column info was supplied, otherwise -99, as
            /// for uP, which passes none.
            /// </summary>
            public virtual int eG()
            {
                int result = columnInfo == null ? -99 : columnInfo.U();
                return result;
            }

            public virtual int F(int type, bool useDefault)
            {
                // Size, scale and precision follow one rule: values from Na.m, Na.b or Na.P when
                // there is no column info or useDefault is true, otherwise the value from
                // columnInfo. XMH.Mc passes useDefault true.
                int result = columnInfo == null || useDefault ? Na.m(type) : columnInfo.E();
                return result;
            }

            public virtual int MS(int type, bool useDefault)
            {
                int result = columnInfo == null || useDefault ? Na.b(type) : columnInfo.H();
                return result;
            }

            public virtual int Sf(int type, int size, bool useDefault)
            {
                int result = columnInfo == null || useDefault ? Na.P(type, size) : columnInfo.d();
                return result;
            }

            /// <summary>
            /// accumulator and accumulatorIndex are single fields, so an evaluator tracks one slot
            /// at a time and a later t replaces the earlier binding.
            /// </summary>
            public void t(XMM states, int index, bool flag)
            {
                accumulatorIndex = index;
                accumulator = SD(states, index, flag);
            }

            /// <summary>
            /// Base answer is false; uf, uP, us, uz and gk return true, and XMH.W reports this
            /// value.
            /// </summary>
            public virtual bool eV()
            {
                bool result = false;
                return result;
            }
        }

        /// <summary>
        /// Fallback evaluator for names Mu does not match: V ignores the value, so the state keeps
        /// whatever SD produced.
        /// </summary>
        public sealed class uC : XMH.ug
        {
            public uC(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP result = state;
                return result;
            }
        }

        /// <summary>
        /// The first value is stored with narrow integer kinds widened; later values are combined
        /// with the stored one through XMX.X. Each value also bumps the counter with H, which ul
        /// reads in AI.
        /// </summary>
        public class uf : XMH.ug
        {
            public uf(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                bool isEmpty = state.wc();
                object raw;
                XMP result;
                // When wc() is true for the state, the incoming raw value is taken directly;
                // otherwise the state and the value go to XMX.X and its wL() result is passed to
                // Ip.
                if (isEmpty)
                {
                    raw = value.wL();
                    // Widening by type code: D is unboxed as int and boxed as long, chl goes from
                    // short to long, chk from byte to int, and other kinds pass unchanged. Each
                    // unboxing cast needs the boxed type to match exactly, or it throws
                    // InvalidCastException.
                    if (value.wu() == XMX.uV.D.a())
                    {
                        raw = (long)(int)raw;
                    }
                    else if (value.wu() == XMX.uV.chl.a())
                    {
                        raw = (long)(short)raw;
                    }
                    else if (value.wu() == XMX.uV.chk.a())
                    {
                        raw = (int)(byte)raw;
                    }

                    state.Ip(raw);
                }
                else
                {
                    state.Ip(XMX.X(state, value, R()).wL());
                }

                // Runs for the first value and for later ones, so m() equals the number of values
                // that reached V.
                state.H();
                result = state;
                return result;
            }

            /// <summary>
            /// Maps the argument's code: 2 becomes 11, 10 or 11 become 12, and anything else passes
            /// through unchanged, including -99.
            /// </summary>
            public override int eG()
            {
                int baseType = base.eG();
                int result;
                switch (baseType)
                {
                    case 2:
                        result = 11;
                        break;
                    case 10:
                    case 11:
                        result = 12;
                        break;
                    default:
                        result = baseType;
                        break;
                }

                return result;
            }

            public override int MS(int type, bool useDefault)
            {
                // The caller's useDefault is ignored. columnInfo's scale is used only for type 7,
                // and Na.b for every other type; Sf below does the same for precision.
                int result = base.MS(type, !(type == 7));
                return result;
            }

            public override int Sf(int type, int size, bool useDefault)
            {
                int result = base.Sf(type, size, !(type == 7));
                return result;
            }

            public override bool eV()
            {
                bool result = true;
                return result;
            }
        }

        /// <summary>
        /// Folds values exactly like uf. AI then passes the stored value and the count from AA to
        /// XMX.n, and gives AT of the result to Ip on the state.
        /// </summary>
        public class ul : XMH.uf
        {
            /// <summary>
            /// Cache for eG. -99 marks it as not yet computed, and a computed value is 7 or 8, so
            /// the marker cannot collide with a real result.
            /// </summary>
            private int resultType = -99;
            public ul(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            /// <summary>
            /// Second operand given to XMX.n in AI: the full counter here, while uD subtracts one.
            /// </summary>
            protected virtual long AA(XMC state)
            {
                long count = state.m();
                return count;
            }

            /// <summary>
            /// Converts the XMX.n result into the object passed to Ip; ue and uy swap in the square
            /// root from C.
            /// </summary>
            protected virtual object AT(XMP value)
            {
                object result = value.wL();
                return result;
            }

            public override XMP AI(XMC state)
            {
                XMP quotient, result;
                // A null state, or one whose wc() is true, is returned unchanged, so XMX.n is not
                // called before any value has been folded in.
                bool hasValue = state != null && !state.wc();
                if (!hasValue)
                {
                    result = state;
                }
                else
                {
                    quotient = XMX.n(state, AA(state));
                    state.Ip(AT(quotient));
                    result = state;
                }

                return result;
            }

            /// <summary>
            /// Computed once per evaluator: 7 when uf.eG yields 7, otherwise 8. Example: with no
            /// column info, ug gives -99, uf passes it through, and 8 is cached.
            /// </summary>
            public override int eG()
            {
                int baseType, result;
                bool notComputed = resultType == -99;
                if (!notComputed)
                {
                    result = resultType;
                }
                else
                {
                    baseType = base.eG();
                    resultType = baseType == 7 ? 7 : 8;
                    result = resultType;
                }

                return result;
            }
        }

        /// <summary>
        /// Hands each numeric value to an XwM state through Ip, and lets XwM.X produce the final
        /// value in AI using the type from eG. Unlike uf, V never calls H.
        /// </summary>
        public sealed class uo : XMH.ul
        {
            /// <summary>
            /// Set by the first value seen and kept on the evaluator, not on the state, so the
            /// decision holds for every later call on this instance whichever state is passed in.
            /// </summary>
            private bool isNumeric = false;
            private bool isFirst = true;

            public uo(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new XwM() : (XMC)(object)states.Jw(index);
                return result;
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                int valueType;
                XMP result;
                if (this.isFirst && !value.wc())
                {
                    valueType = value.wu();
                    // Seven XMX.uV codes count as numeric; the test is made once and isFirst then
                    // stops it from running again.
                    isNumeric = valueType == XMX.uV.M.a() || valueType == XMX.uV.C.a() || valueType == XMX.uV.u.a() || valueType == XMX.uV.D.a() || valueType == XMX.uV.e.a() || valueType == XMX.uV.chk.a() || valueType == XMX.uV.chl.a();
                    this.isFirst = false;
                }

                // When the first value was not numeric, every later value is ignored, so the state
                // stays as SD created it.
                if (isNumeric)
                {
                    state.Ip(value);
                }

                result = state;
                return result;
            }

            public override XMP AI(XMC state)
            {
                XwM median;
                XMP result;
                // XwM.X is skipped when the state is null or its wc() is true. Otherwise the state
                // is cast to XwM, so it must come from this SD or already be an XwM in states.
                bool hasValue = state != null && !state.wc();
                if (!hasValue)
                {
                    result = state;
                }
                else
                {
                    median = (XwM)(object)state;
                    median.X(eG(), R());
                    result = state;
                }

                return result;
            }
        }

        /// <summary>
        /// Each value updates a running value read with a() and written with W, and adds a product
        /// of two differences into the stored value. AI then passes the stored value and AA's count
        /// to XMX.n.
        /// </summary>
        public class uM : XMH.ul
        {
            public uM(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new Xwk() : (XMC)(object)states.Jw(index);
                return result;
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                Xwk variance = (Xwk)(object)state;
                long count = variance.m();
                // The local count runs one ahead of the state's counter until H runs at the end,
                // so the update uses a count that includes this value. Example: with two values
                // folded in, m() is 2 and XMX.n receives 3.
                count++;
                XMP mean = variance.a();
                XMP delta = XMX.k(value, mean, R());
                mean = XMX.X(mean, XMX.n(delta, count), R());
                variance.W(mean);

                // The second difference is taken against the mean just passed to W, not the
                // earlier one, so these steps must stay in this order.
                XMP newDelta = XMX.k(value, mean, R());
                object first = delta.wL();
                object second = newDelta.wL();
                XMP product;
                if (first is decimal && second is decimal)
                {
                    product = new XMl((object)((decimal)first * (decimal)second));
                }
                else
                {
                    double left = first is decimal ? decimal.ToDouble((decimal)first) : (double)first;
                    double right = second is decimal ? decimal.ToDouble((decimal)second) : (double)second;
                    product = new XMl((object)(left * right));
                }

                // The first product is passed to Ip as it is; later ones go through XMX.X with the
                // stored value. H then counts the value.
                state.Ip(state.wc() ? product.wL() : XMX.X(state, product, R()).wL());
                state.H();
                XMP result = state;
                return result;
            }

            /// <summary>
            /// Same behaviour as ul.AT; ue and uy override it with C.
            /// </summary>
            protected override object AT(XMP value)
            {
                object result = value.wL();
                return result;
            }

            /// <summary>
            /// Square root used as AT by ue and uy. It returns null when wc() is true for the
            /// value, a decimal for decimal input through a double round trip, and a double
            /// otherwise. Math.Sqrt gives NaN for negative input.
            /// </summary>
            protected object C(XMP value)
            {
                object raw, result;
                bool hasValue = !value.wc();
                if (!hasValue)
                {
                    result = null;
                }
                else
                {
                    raw = value.wL();
                    if (raw is decimal)
                    {
                        result = (decimal)(double)Math.Sqrt(decimal.ToDouble((decimal)raw));
                    }
                    else
                    {
                        result = Math.Sqrt((double)raw);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Sample variant: the divisor is n-1. With a single row the result is null.
        /// </summary>
        public class uD : XMH.uM
        {
            public uD(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            protected override long AA(XMC state)
            {
                // One less than the counter, so a single folded value gives 0.
                long count = state.m() - 1L;
                return count;
            }

            public override XMP AI(XMC state)
            {
                XMP result;
                // Example: one value folded in, m() is 1 and AA gives 0, so Ip(null) runs and
                // ul.AI is skipped, which means XMX.n never receives 0. With no values, wc() is
                // true and base.AI returns the state unchanged.
                bool singleRow = state != null && !state.wc() && AA(state) == 0L;
                if (singleRow)
                {
                    state.Ip((object)null);
                    result = state;
                }
                else
                {
                    result = base.AI(state);
                }

                return result;
            }
        }

        public sealed class ue : XMH.uD
        {
            /// <summary>
            /// uD's count rule combined with C's square root at the finishing step.
            /// </summary>
            public ue(Pzi columnInfo, Xoe context) : base(columnInfo, context)
            {
            }

            protected override object AT(XMP value)
            {
                object result = C(value);
                return result;
            }
        }

        public sealed class uy : XMH.uM
        {
            /// <summary>
            /// uM's full count combined with C's square root at the finishing step.
            /// </summary>
            public uy(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            protected override object AT(XMP value)
            {
                object result = C(value);
                return result;
            }
        }

        /// <summary>
        /// Counter evaluator that ignores the values and passes the counter to Ip as an int; uN
        /// passes it as a long. It gets no column info, so its type comes from eG alone.
        /// </summary>
        public class uP: XMH.ug
        {
            /// <summary>
            /// Copied from the flag of the last SD call and shared by every state this evaluator
            /// handles.
            /// </summary>
            private bool ignoreRows;
            public uP(Xoe context): base(null, context)
            {
            }

            protected virtual object Aw(XMC state)
            {
                object result = (int)state.m();
                return result;
            }
            
            public override XMC SD(XMM states, int index, bool flag)
            {
                this.ignoreRows = flag;
                // A new state starts from a boxed int 0 instead of null.
                XMC result = states.Count <= index ? new Xad((object)0) : (XMC)(object)states.Jw(index);
                return result;
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP result;
                // With ignoreRows set, each row leaves the state untouched. Otherwise H runs
                // before Aw, so Aw reads the new count: after the third row, Ip receives 3.
                bool counting = !this.ignoreRows;
                if (!counting)
                {
                    result = state;
                }
                else
                {
                    state.H();
                    state.Ip(Aw(state));
                    result = state;
                }

                return result;
            }

            public override bool eV()
            {
                bool result = true;
                return result;
            }

            public override int eG()
            {
                // Fixed code 11; uN reports 12 to match its long value.
                int result = 11;
                return result;
            }
        }

        public sealed class uN : XMH.uP
        {
            public uN(Xoe context): base(context)
            {
            }

            protected override object Aw(XMC state)
            {
                object result = state.m();
                return result;
            }

            public override int eG()
            {
                int result = 12;
                return result;
            }
        }

        /// <summary>
        /// Keeps one value. When wc() is true for the state, the incoming value is taken; after
        /// that, the incoming value replaces the stored one only when state.rO(value) is positive.
        /// uz is the same with a negative result.
        /// </summary>
        private sealed class us : XMH.ug
        {
            public us(Pzi columnInfo, Xoe context) : base(columnInfo, context)
            {
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP chosen = state.wc() ? value : state.rO(value, R()) > 0 ? value : state;
                state.Ip(chosen.wL());
                XMP result = state;
                return result;
            }

            public override bool eV()
            {
                bool result = true;
                return result;
            }
        }

        public sealed class uz : XMH.ug
        {
            public uz(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP chosen = state.wc() ? value : state.rO(value, R()) < 0 ? value : state;
                state.Ip(chosen.wL());
                XMP result = state;
                return result;
            }

            public override bool eV()
            {
                bool result = true;
                return result;
            }
        }

        /// <summary>
        /// Passes each value whose wc() is false, together with the extra argument values, to an
        /// Xwj state through X. The evaluator keeps no data of its own.
        /// </summary>
        public sealed class gT : XMH.ug
        {
            public gT(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new Xwj() : (XMC)(object)states.Jw(index);
                return result;
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                XMP result;
                bool hasValue = !value.wc();
                if (!hasValue)
                {
                    result = state;
                }
                else
                {
                    ((Xwj)(object)state).X(value, extraValues, R());
                    result = state;
                }

                return result;
            }
        }

        /// <summary>
        /// Ignores the value and calls xc on the state with the position and flag. For new states,
        /// alternate false creates Xwa and true creates Xwb.
        /// </summary>
        public class gJ : XMH.ug
        {
            private bool alternate;
            public gJ(Pzi columnInfo, Xoe context, bool alternate): base(columnInfo, context)
            {
                this.alternate = alternate;
            }

            public override void ux(string functionName, XMi argument, XMi partition, XMi order)
            {
                // Rejects a missing order node through P; the argument and partition are not
                // checked.
                bool hasOrder = !(order == null);
                if (!hasOrder)
                {
                    XMH.ug.P(functionName);
                }
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC state;
                if (states.Count > index)
                {
                    state = (XMC)(object)states.Jw(index);
                }
                else if (!this.alternate)
                {
                    state = new Xwa();
                }
                else
                {
                    state = new Xwb();
                }

                XMC result = state;
                return result;
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                ((Xwa)(object)state).xc(position, flag, R());
                XMP result = state;
                return result;
            }

            public override int eG()
            {
                int result = 12;
                return result;
            }
        }

        /// <summary>
        /// Passes alternate true to gJ, but its own SD creates Xwo states, so gJ's Xwb branch never
        /// runs for this class.
        /// </summary>
        public sealed class gh : XMH.gJ
        {
            public gh(Pzi columnInfo, Xoe context): base(columnInfo, context, true)
            {
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new Xwo() : (XMC)(object)states.Jw(index);
                return result;
            }
        }

        /// <summary>
        /// Checks the argument on every row, then passes the tile count, total and flag to the XwQ
        /// state's k.
        /// </summary>
        public sealed class gA : XMH.ug
        {
            public gA(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }
            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new XwQ(1L) : (XMC)(object)states.Jw(index);
                return result;
            }

            public override void ux(string functionName, XMi argument, XMi partition, XMi order)
            {
                bool valid = !(order == null);
                if (!valid)
                {
                    XMH.ug.P(functionName);
                }

                // The argument must be an XoP whose wJ() is true; this runs before any row is
                // seen, right after the order check.
                valid = argument is XoP && argument.wJ();
                if (!valid)
                {
                    throw new System.Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
                }
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                // Type 11 is read as a boxed int and 12 as a boxed long; any other wS code throws
                // on the first row, including XMl's -99 default. Example: the value 4 with type 11
                // gives 4 tiles, while 0 or -2 throws below.
                int valueType = value.wS();
                long tiles;
                XMP result;
                bool valid = valueType == 11 || valueType == 12;
                if (!valid)
                {
	                throw new System.Exception("Only constant integer value is allowed in the 'NTILE' argument.");
                }

                tiles = valueType == 11 ? (int)value.wL() : (long)value.wL();
                valid = tiles > 0;
                if (!valid)
                {
	                throw new System.Exception("Function 'NTILE' takes only positive integer values");
                }

                ((XwQ)(object)state).k(tiles, total, flag);
                result = state;
                return result;
            }
        }

        /// <summary>
        /// Keeps an XwN state that starts at 0d. V passes the total, the flag, and whether position
        /// is non-zero to the state's k, and eG reports 8.
        /// </summary>
        public sealed class gk : XMH.ug
        {
            public gk(Pzi columnInfo, Xoe context): base(columnInfo, context)
            {
            }

            public override XMC SD(XMM states, int index, bool flag)
            {
                XMC result = states.Count <= index ? new XwN(0d) : (XMC)(object)states.Jw(index);
                return result;
            }

            public override void ux(string functionName, XMi argument, XMi partition, XMi order)
            {
                bool hasOrder = !(order == null);
                if (!hasOrder)
                {
                    XMH.ug.P(functionName);
                }
            }

            public override XMP V(XMC state, XMP value, PjN<XMP> extraValues, int position, bool flag, int total)
            {
                ((XwN)(object)state).k(total, flag, position != 0);
                XMP result = state;
                return result;
            }

            public override bool eV()
            {
                bool result = true;
                return result;
            }

            public override int eG()
            {
                int result = 8;
                return result;
            }
        }

        /// <summary>
        /// Static, so shared by every XMH instance; C(XMy) appends it to the function name when a
        /// '*' argument needs an alias.
        /// </summary>
        private static int aliasIndex = 1;
        
        /// <summary>
        /// Null until AS runs. C(XMi, XMi), SQ, AG, Ar, W and Mc all call it, so AS must come
        /// first.
        /// </summary>
        private XMH.ug evaluator;
        private PQw functionNode;
        private XMy argument;
        private PjN<XMy> extraArguments;
        /// <summary>
        /// Set when C(XMy) rewrites a '*' column; from then on rB ignores replacements unless this
        /// is an XQF.
        /// </summary>
        private bool isStarArgument = false;
        /// <summary>
        /// Takes its name from the node's X(), registers the node as a source so IZ finds it, and
        /// turns argument evaluation on.
        /// </summary>
        public XMH(PQw node, XMi parent): base(((Por)node).X(), parent)
        {
            functionNode = node;
            IB(node);
            X();
        }

        /// <summary>
        /// X and t switch evaluateArguments, which AG reads. When it is off, AG hands k a null
        /// value and gets the state back unchanged.
        /// </summary>
        protected void X()
        {
            evaluateArguments = true;
        }

        protected void t()
        {
            evaluateArguments = false;
        }

        /// <summary>
        /// Runs the evaluator's ux check with this function's name and main argument; window
        /// evaluators throw here when order is null.
        /// </summary>
        protected void C(XMi partition, XMi order)
        {
            evaluator.ux(this.wM(), argument, partition, order);
        }
        
        private int indexValue;
        private int ordinalValue;
        private Pzi columnInfo;
        private XMM accumulators;
        /// <summary>
        /// Binds the evaluator to slot index and keeps the collection for eS; AS must have run
        /// first.
        /// </summary>
        public void SQ(XMM states, int index, bool flag)
        {
            evaluator.t(states, index, flag);
            accumulators = states;
        }

        protected virtual XMP AV(XMM states)
        {
            // A '*' argument yields XMb.v instead of evaluating the XoP literal it was rewritten
            // to.
            XMP result = isStarArgument ? XMb.v : argument.Ax(states);
            return result;
        }

        /// <summary>
        /// ex, er and eM supply the position, flag and total that AG passes to k; here they are 0,
        /// false and -1, and subclasses can override them.
        /// </summary>
        protected virtual int ex()
        {
            int result = 0;
            return result;
        }

        protected virtual bool er()
        {
            bool result = false;
            return result;
        }

        protected virtual int eM()
        {
            int result = -1;
            return result;
        }

        private bool evaluateArguments;
        /// <summary>
        /// Evaluates each extra argument in list order into a new list, or returns null when there
        /// are none; m keeps that list either null or non-empty.
        /// </summary>
        protected virtual PjN<XMP> AJ(XMM states)
        {
            PjN<XMP> values = null;
            bool noExtraArguments = this.extraArguments == null;
            PjN<XMP> result;
            if (!noExtraArguments)
            {
                values = new PjN<XMP>();
                lXr<XMy> items = this.extraArguments.n();
                try
                {
                    while (items.MoveNext())
                    {
                        XMy item = items.get_Current();
                        values.Add(item.Ax(states));
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }

            result = values;
            return result;
        }

        /// <summary>
        /// Passes the name and each Xar constant in turn to XwH.l, and the first true picks the
        /// evaluator. The J and s checks come before the star test, so within Mu only uP and uN
        /// accept '*', and any other name with '*' throws. G and m both give gJ, differing only in
        /// alternate, and an unmatched name gets uC.
        /// </summary>
        protected virtual XMH.ug Mu(XMy firstArgument, Xoe context)
        {
            // rZ(-1, 0) runs for every name, even for the counters that ignore it, so the argument
            // must be non-null here.
            Pzi info = firstArgument.rZ(-1, 0);
            XMH.ug result;
            bool noMatch = !XwH.l(this.wM(), Xar.J);
            if (!noMatch)
            {
                result = new XMH.uP(context);
            }
            else
            {
                noMatch = !XwH.l(this.wM(), Xar.s);
                if (!noMatch)
                {
                    result = new XMH.uN(context);
                }
                else
                {
                    noMatch = !this.isStarArgument;
                    if (!noMatch)
                    {
                        throw new System.Exception("Aggregate function " + wM().ToUpper() + " cannot contain '*' argument");
                    }
                    else
                    {
                        noMatch = !XwH.l(this.wM(), Xar.V);
                        if (!noMatch)
                        {
                            result = new XMH.ul(info, context);
                        }
                        else
                        {
                            noMatch = !XwH.l(this.wM(), Xar.I);
                            if (!noMatch)
                            {
                                result = new XMH.uD(info, context);
                            }
                            else
                            {
                                noMatch = !XwH.l(this.wM(), Xar.A);
                                if (!noMatch)
                                {
                                    result = new XMH.uM(info, context);
                                }
                                else
                                {
                                    noMatch = !XwH.l(this.wM(), Xar.H);
                                    if (!noMatch)
                                    {
                                        result = new XMH.ue(info, context);
                                    }
                                    else
                                    {
                                        noMatch = !XwH.l(this.wM(), Xar.b);
                                        if (!noMatch)
                                        {
                                            result = new XMH.uy(info, context);
                                        }
                                        else
                                        {
                                            noMatch = !XwH.l(this.wM(), Xar.X);
                                            if (!noMatch)
                                            {
                                                result = new XMH.us(info, context);
                                            }
                                            else
                                            {
                                                noMatch = !XwH.l(this.wM(), Xar.y);
                                                if (!noMatch)
                                                {
                                                    result = new XMH.uz(info, context);
                                                }
                                                else
                                                {
                                                    noMatch = !XwH.l(this.wM(), Xar.W);
                                                    if (!noMatch)
                                                    {
                                                        result = new XMH.uf(info, context);
                                                    }
                                                    else
                                                    {
                                                        noMatch = !XwH.l(this.wM(), Xar.q);
                                                        if (!noMatch)
                                                        {
                                                            result = new XMH.uo(info, context);
                                                        }
                                                        else
                                                        {
                                                            noMatch = !XwH.l(this.wM(), Xar.u);
                                                            if (!noMatch)
                                                            {
                                                                result = new XMH.gT(info, context);
                                                            }
                                                            else
                                                            {
                                                                noMatch = !XwH.l(this.wM(), Xar.G);
                                                                if (!noMatch)
                                                                {
                                                                    result = new XMH.gJ(info, context, false);
                                                                }
                                                                else
                                                                {
                                                                    noMatch = !XwH.l(this.wM(), Xar.m);
                                                                    if (!noMatch)
                                                                    {
                                                                        result = new XMH.gJ(info, context, true);
                                                                    }
                                                                    else
                                                                    {
                                                                        noMatch = !XwH.l(this.wM(), Xar.r);
                                                                        if (!noMatch)
                                                                        {
                                                                            result = new XMH.gh(info, context);
                                                                        }
                                                                        else
                                                                        {
                                                                            noMatch = !XwH.l(this.wM(), Xar.K);
                                                                            if (!noMatch)
                                                                            {
                                                                                result = new XMH.gA(info, context);
                                                                            }
                                                                            else
                                                                            {
                                                                                noMatch = !XwH.l(this.wM(), Xar.P);
                                                                                if (!noMatch)
                                                                                {
                                                                                    result = new XMH.gk(info, context);
                                                                                }
                                                                                else
                                                                                {
                                                                                    result = new XMH.uC(info, context);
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

            return result;
        }

        protected bool W()
        {
            // Reports the evaluator's eV, so AS must have run.
            bool result = evaluator.eV();
            return result;
        }

        /// <summary>
        /// Prepares the main argument, then each extra, then builds a fresh evaluator. Calling AS
        /// again discards the earlier evaluator along with any slot bound by SQ, so SQ must be
        /// repeated.
        /// </summary>
        public override void AS(Xoe context)
        {
            XaS.E(!(argument == null));
            argument.AS(context);
            bool noExtraArguments = this.extraArguments == null;
            if (!noExtraArguments)
            {
                lXr<XMy> items = this.extraArguments.n();
                try
                {
                    while (items.MoveNext())
                    {
                        XMy item = items.get_Current();
                        item.AS(context);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }

            evaluator = this.Mu(argument, context);
        }

        protected override XMP AG(XMM states)
        {
            PjN<XMP> extraValues;
            XMP value, result;
            bool evaluate = evaluateArguments;
            if (!evaluate)
            {
                result = evaluator.k(null, null, 0, false, -1);
            }
            else
            {
                // Extra arguments are evaluated before the main one.
                extraValues = AJ(states);
                value = AV(states);
                result = evaluator.k(value, extraValues, ex(), this.er(), this.eM());
            }

            return result;
        }

        /// <summary>
        /// Runs Ar on each extra argument, then finishes this function's own state through the
        /// evaluator's W, which applies AI.
        /// </summary>
        public override XMP Ar(XMM states)
        {
            bool noExtraArguments = this.extraArguments == null;
            if (!noExtraArguments)
            {
                lXr<XMy> items = this.extraArguments.n();
                try
                {
                    while (items.MoveNext())
                    {
                        XMy item = items.get_Current();
                        item.Ar(states);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }

            XMP result = evaluator.W(states);
            return result;
        }

        /// <summary>
        /// Sets the main argument. A '*' column marks the node as star and is replaced by an XoP
        /// around the integer literal 1. When XwH.t is true for its alias, the alias becomes
        /// name_aliasIndex; for example, name COUNT with aliasIndex 1 gives COUNT_1.
        /// </summary>
        private void C(XMy newArgument)
        {
            bool skip = newArgument == null || !(newArgument is XjS);
            if (!skip)
            {
                XjS column = (XjS)(object)newArgument;
                skip = !XwH.l(column.Qx(), "*");
                if (!skip)
                {
                    isStarArgument = true;
                    string alias = column.wN();
                    skip = !XwH.t(alias);
                    if (!skip)
                    {
                        alias = this.wM() + "_" + aliasIndex;
                    }
                    newArgument = new XoP(new PwF(PwP.Integer, "1"), this, alias);
                }
            }

            argument = newArgument;
        }

        /// <summary>
        /// Appends an extra argument, creating the list on first use.
        /// </summary>
        private void y(XMy newArgument)
        {
            bool exists = !(this.extraArguments == null);
            if (!exists)
            {
                this.extraArguments = new PjN<XMy>();
            }

            this.extraArguments.Add(newArgument);
        }

        /// <summary>
        /// Replaces the first extra that is the same reference as oldArgument, or removes it when
        /// newArgument is null. A list emptied this way is set to null, so code checking for extras
        /// only has to test for null.
        /// </summary>
        private void m(XMy oldArgument, XMy newArgument)
        {
            bool exists = !(this.extraArguments == null);
            if (exists)
            {
                for (int index = 0; index < this.extraArguments.AT(); index++)
                {
                    XMy item = this.extraArguments.Jw(index);
                    if (oldArgument == item)
                    {
                        if (newArgument == null)
                        {
                            this.extraArguments.X(index);
                        }
                        else
                        {
                            this.extraArguments.X(index, newArgument);
                        }

                        break;
                    }
                }

                if (this.extraArguments.AT() == 0)
                {
                    this.extraArguments = null;
                }
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it affect this node; null
        /// when there are no extras.
        /// </summary>
        protected PjN<XMy> H()
        {
            PjN<XMy> result = this.extraArguments;
            return result;
        }

        /// <summary>
        /// With no old argument, the first call fills the main argument and later calls append
        /// extras. Otherwise the main argument, or a matching extra, is replaced. Nothing happens
        /// for star arguments unless this is an XQF.
        /// </summary>
        public override void rB(XMy oldArgument, XMy newArgument)
        {
            bool canReplace = !this.isStarArgument || this is XQF;
            if (canReplace)
            {
                if (oldArgument == null)
                {
                    if (argument == null)
                    {
                        this.C(newArgument);
                    }
                    else
                    {
                        this.y(newArgument);
                    }
                }
                else
                {
                    if (oldArgument == argument)
                    {
                        this.C(newArgument);
                    }
                    else
                    {
                        this.m(oldArgument, newArgument);
                    }
                }
            }
        }

        /// <summary>
        /// Main argument first, then extras; null when no main argument is set, even if extras
        /// remain.
        /// </summary>
        public override PjN<XMy> wV()
        {
            PjN<XMy> arguments, result;
            bool hasArgument = this.argument != null;
            if (!hasArgument)
            {
                result = null;
            }
            else
            {
                arguments = new PjN<XMy>();
                arguments.Add(argument);
                if (this.extraArguments != null)
                {
                    arguments.i(this.extraArguments);
                }

                result = arguments;
            }

            return result;
        }

        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }

        public override bool wJ()
        {
            // wJ depends on the main argument, while wI and ww below give fixed answers instead of
            // asking the parent as XMu does.
            bool result = !(argument == null) && argument.wJ();
            return result;
        }

        public override bool wI()
        {
            bool result = false;
            return result;
        }

        public override bool ww()
        {
            bool result = true;
            return result;
        }

        public override string wY()
        {
            // Delegates to the main argument, so it throws NullReferenceException when none is
            // set.
            string result = argument.wY();
            return result;
        }
        
        public bool ec()
        {
            // True for ul and its subclasses uo, uM, uD, ue and uy; false before AS.
            bool result = !(evaluator == null) && (object)evaluator is XMH.ul;
            return result;
        }

        public bool eu()
        {
            // Passes the name and the literal COUNT to XwH.l.
            bool result = XwH.l(this.wM(), "COUNT");
            return result;
        }

        public override string wN()
        {
            // Uses the alias from the node's k(), falling back to wj.s(node) when XwH.t is true
            // for that alias.
            string alias = ((Por)functionNode).k();
            string result = XwH.t(alias) ? wj.s(functionNode) : alias;
            return result;
        }

        public override int wK()
        {
            // Returns the value stored by Ac; wh returns the one stored by Au.
            int result = indexValue;
            return result;
        }

        public override void Ac(int value)
        {
            indexValue = value;
        }

        public override int wh()
        {
            int result = ordinalValue;
            return result;
        }

        public override void Au(int value)
        {
            ordinalValue = value;
        }

        public override XMi[] wp()
        {
            XMi[] result;
            XMi[] items = new XMi[1];
            items[0] = this;
            result = items;
            return result;
        }

        /// <summary>
        /// Built once from the evaluator's eG type and its F, MS and Sf results, each asked with
        /// useDefault true; uf ignores that flag for type 7. XMu.rZ also caches the returned
        /// object.
        /// </summary>
        protected override Pzi Mc(int index, int offset)
        {
            Pzi result;
            bool cached = this.columnInfo != null;
            if (!cached)
            {
                int type = evaluator.eG();
                int size = evaluator.F(type, true);
                int scale = evaluator.MS(type, true);
                int precision = evaluator.Sf(type, size, true);
                this.columnInfo = new Pzr(index, "", "", "", "", this.wM(), this.wN(), type, 0, size, precision, scale, false, false, false, true, true, false, false, null, null, null);
            }

            result = this.columnInfo;
            return result;
        }

        public XMM eS()
        {
            // Collection last passed to SQ; null before SQ runs.
            XMM result = this.accumulators;
            return result;
        }
    }
}
