/*
 * Holds one field value that may repeat: each repetition keeps a plain string value and a list of
 * components, stored in parallel lists that WqV and WqH grow and shrink together. A
 * current-repetition index, set through h, selects which repetition the getters, setters and
 * component methods act on, so a repetition must be selected before it is read or written. An
 * optional element schema supplies the names, says whether the field is composite, and is pushed
 * down into components as they are created. Serialization through h and validation through the e
 * and T overloads walk repetitions or components, and the validation loops leave repetition 0
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Schema;

namespace garroDex
{
    internal sealed class RpS : RpT
    {
        /// <summary>
        /// Optional schema; when it is null, the field counts as composite only if the current
        /// repetition has components, and GetMaxComponents sets no practical limit.
        /// </summary>
        private RpE elementSchema;
        private int position;
        /// <summary>
        /// Number of repetitions; the constructors, K, WqV, WqH and Clone keep it equal to the
        /// lengths of values and repetitions.
        /// </summary>
        private int repetitionCount;
        /// <summary>
        /// Index into values and repetitions used by every per-repetition accessor; h checks it
        /// against repetitionCount.
        /// </summary>
        private int currentRepetition;
        private int width;
        private int decimals;
        private bool hideInInterface;
        private String name = "";
        private String longName = "";
        /// <summary>
        /// One string per repetition, parallel to repetitions: the simple value, or raw text that
        /// EnsureComponentsFromValues turns into a first component.
        /// </summary>
        private IList<String> values = new System.Collections.Generic.List<String>();
        private nik repetitions = new nik();

        /// <summary>
        /// Starts with one empty repetition, so WqE, L and Wql have a slot at index 0 before any
        /// schema is applied.
        /// </summary>
        public RpS()
        {
            elementSchema = null;
            position = 0;
            repetitionCount = 1;
            currentRepetition = 0;
            Rpw field = new Rpw();
            repetitions.Add(field);
            values.Add("");
            hideInInterface = false;
        }

        public RpS(int width, int decimals)
            : this()
        {
            this.width = width;
            this.decimals = decimals;
        }

        public void M(RpE schema)
        {
            K(schema, "");
        }

        /// <summary>
        /// Discards all repetitions and components and starts over with a single repetition holding
        /// value; unlike a, it does not push the schema into components, because none remain.
        /// </summary>
        public void K(RpE schema, String value)
        {
            position = 0;
            repetitionCount = 1;
            currentRepetition = 0;
            elementSchema = schema;
            if (elementSchema != null)
            {
                name = elementSchema.Q();
                longName = elementSchema.M();
            }
            else
            {
                name = "";
                longName = "";
            }
            Rpw field = new Rpw();
            values.Clear();
            repetitions.Clear();
            repetitions.Add(field);
            values.Add(value);
        }

        public String WqN()
        {
            // Example: with hideInInterface true and longName "Amount", this returns "Amount";
            // with longName empty it falls back to name.
            String s = this.hideInInterface && longName.Length > 0 ? longName : name;
            return s;
        }

        public String Wqq()
        {
            String s;
            // When hidden, the schema's own Q() is preferred over the stored name, so a name
            // replaced through d is ignored in that case.
            if (this.hideInInterface && this.Wqx() != null)
            {
                s = this.Wqx().Q();
            }
            else if (!Rfb.xo(this.name))
            {
                s = this.name;
            }
            else
            {
                s = this.longName;
            }
            return s;
        }

        public void d(String schemaName)
        {
            name = schemaName;
        }

        public String WqP()
        {
            String s = longName;
            return s;
        }

        public Rpw Wql()
        {
            Rpw s = (Rpw)repetitions[WqC()];
            return s;
        }

        /// <summary>
        /// The flag is copied onto each existing component of every repetition; components added
        /// later do not receive it here.
        /// </summary>
        public void v(bool hideInInterface)
        {
            this.hideInInterface = hideInInterface;
            for (int i = 0; i < repetitions.Count; i++)
            {
                Rpw f = (Rpw)repetitions[i];
                for (int j = 0; j < f.M(); j++)
                {
                    f.S(j).n(this.hideInInterface);
                }
            }
        }

        public String WqE()
        {
            String s = values[WqC()];
            return s;
        }

        public void L(String v)
        {
            // Null is stored as "", so values set here never come back from WqE as null.
            if (v == null)
            {
                v = "";
            }
            values[WqC()] = v;
        }

        public char Wqs()
        {
            String s = this.WqE();
            // Returns '\0' for an empty value instead of failing on s[0].
            char r = s == null || s.Length <= 0 ? '\0' : s[0];
            return r;
        }

        public int WqD()
        {
            int s = REu.o(WqE());
            return s;
        }

        public String Wqi()
        {
            String s = WqE();
            return s;
        }

        public String p(int n)
        {
            // Bounded by the current repetition's actual component count, so reading past the last
            // component throws instead of returning null as X would.
            if (n < 0 || n >= WqG())
            {
                throw REu.h(WqN(), n);
            }
            String s = X(n).U();
            return s;
        }

        public void Q(int n, String v)
        {
            // Bounded by the schema's maximum rather than the current count, so writing beyond the
            // present components is allowed and GetComponent fills the gap.
            if (n < 0 || n >= GetMaxComponents())
            {
                throw REu.h(WqN(), n);
            }
            GetComponent(n).T(v);
        }

        public void L(int index, int readFlags, String v)
        {
            if (index < 0 || index >= GetMaxComponents())
            {
                throw REu.h(WqN(), index);
            }
            GetComponent(index).B(readFlags, v);
        }

        public RpE Wqx()
        {
            RpE s = elementSchema;
            return s;
        }

        public void a(RpE schema)
        {
            elementSchema = schema;
            if (elementSchema != null)
            {
                name = elementSchema.Q();
                longName = elementSchema.M();
                // Only composite schemas are pushed into components: component i in every
                // repetition receives composite.B(i).
                if (elementSchema.e())
                {
                    Rpn composite = (Rpn)elementSchema;
                    int cc = values.Count;
                    for (int c = 0; c < cc; c++)
                    {
                        Rpw f = (Rpw)repetitions[c];
                        for (int i = 0; i < f.M(); i++)
                        {
                            f.S(i).f(composite.B(i));
                        }
                    }
                }
            }
        }

        public int WqA()
        {
            // A single repetition reports 0, so callers see a nonzero count only for real repeats.
            int s = repetitionCount > 1 ? repetitionCount : 0;
            return s;
        }

        public int WqO()
        {
            int n = repetitionCount;
            int sn = WqC();
            // Walks backward from the last repetition and stops at the first that has content: a
            // composite with at least one kept component (Wqk above 0), or a simple field for
            // which WqY is false. Example: three repetitions where only the first is filled give
            // 1; none filled gives 0.
            while (n > 0)
            {
                h(n - 1);
                if (WqR() && Wqk() > 0 || !WqR() && !WqY())
                {
                    break;
                }
                n--;
            }
            // Restores the caller's repetition, which h(n - 1) changed; as a side effect, position
            // is reset to 0.
            h(sn);
            int s = n;
            return s;
        }

        public int WqC()
        {
            int s = currentRepetition;
            return s;
        }

        public void h(int v)
        {
            if (v < 0 || v >= repetitionCount)
            {
                // Error 1022 covers negative indexes and any index at or beyond repetitionCount.
                throw new nfH(1022, "Invalid repeat index value.");
            }
            currentRepetition = v;
            position = 0;
        }

        public bool WqR()
        {
            bool s;
            if (elementSchema != null)
            {
                s = elementSchema.e();
            }
            else
            {
                // Without a schema, the composite test is made per repetition, so the answer can
                // change after h selects another repetition.
                s = WqG() > 0;
            }
            return s;
        }

        public Rpq X(int n)
        {
            Rpw field = Wql();
            Rpq s;
            // Indexes at or past the component count yield null rather than an exception.
            if (field.M() <= n)
            {
                s = null;
            }
            else
            {
                s = field.S(n);
            }
            return s;
        }

        public int WqG()
        {
            int s = Wql().M();
            return s;
        }

        public int Wqk()
        {
            int n = this.WqG();
            // Drops trailing components for which c() holds and either WqJ() or the component's
            // own B() holds, stopping at the first that does not. Example: five components whose
            // last two qualify give 3.
            while (n > 0)
            {
                Rpq component = X(n - 1);
                if (!(component.c() && (WqJ() || component.B())))
                {
                    break;
                }
                n--;
            }
            int s = n;
            return s;
        }

        public bool WqJ()
        {
            bool s = (elementSchema == null || elementSchema.U());
            return s;
        }

        public bool WqY()
        {
            bool s = REu.U(WqE());
            return s;
        }

        public override bool WNu(String schemaName)
        {
            for (int i = 0; i < WqG(); i++)
            {
                Rpq c = X(i);
                // Only the first component whose y() matches schemaName decides the result; no
                // match gives false.
                if (REu.p(schemaName, c.y()))
                {
                    return !c.c();
                }
            }
            return false;
        }

        public int Wqb()
        {
            int s = this.width;
            return s;
        }

        public int WqF()
        {
            int s = this.decimals;
            return s;
        }

        public void WqV()
        {
            // The new repetition becomes current, so the setters that follow write to it.
            Rpw addedField = new Rpw();
            repetitions.Add(addedField);
            values.Add("");
            repetitionCount++;
            currentRepetition = repetitionCount - 1;
        }

        /// <summary>
        /// Removes the last repetition and steps the current index back only when it pointed at
        /// the removed repetition.
        /// </summary>
        public void WqH()
        {
            if (repetitionCount > 0)
            {
                int t = repetitions.Count - 1;
                repetitions.HW(t);
                values.RemoveAt(values.Count - 1);
                repetitionCount--;
                if (currentRepetition >= repetitionCount)
                    currentRepetition = repetitionCount - 1;
            }
        }

        public void e(Rpq cf)
        {
            Rpw field = Wql();
            int n = field.M();
            // A component without its own schema gets the schema entry for the index it is about
            // to take, n being the count before it is appended.
            if (cf.h() == null && elementSchema != null)
            {
                if (elementSchema.e())
                {
                    cf.f(((Rpn)elementSchema).B(n));
                }
                else
                {
                    String str = "Schema says element " + WqN() + " is simple, but document contains composites.";
                    // A simple schema cannot hold components, so adding one is reported as error
                    // 1099.
                    throw new nfH(1099, str);
                }
            }
            field.c(cf);
        }

        public void h(REw tw, bool tlcAll, System.Text.StringBuilder buf)
        {
            if (!WqR())
            {
                // A simple value is skipped only when both WqJ() and WqY() are true; otherwise
                // REq.o writes it.
                if (!WqJ() || !WqY())
                {
                    REq.o((RRz)elementSchema, WqE(), tw, buf);
                }
            }
            else
            {
                // With tlcAll false, trailing components dropped by Wqk are not written. The
                // separator from tw.j() goes only between components, so three components produce
                // two separators.
                int cnt = tlcAll ? WqG() : Wqk();
                for (int i = 0; i < cnt; i++)
                {
                    X(i).w(tw, tlcAll, buf);
                    if (i < cnt - 1)
                    {
                        buf.Append(tw.j());
                    }
                }
            }
        }

        public void e(RgC source, int i, RpC messages)
        {
            // Validation does nothing unless both a schema and a message sink are present.
            if (elementSchema == null || messages == null)
            {
                return;
            }
            // Too many repetitions is reported once, as message 32, and each repetition is still
            // checked afterwards.
            if (repetitionCount > elementSchema.h())
            {
                messages.D(32, "Field " + this.WqN() + " has " + repetitionCount + " repetitions, but schema only allows " + elementSchema.h() + ".",
                    source.a(), source.M(), "000", "8", "12", i, source.a(i), source.r(i));
            }
            for (int m = 0; m < repetitionCount; m++)
            {
                h(m);
                if (WqR())
                {
                    ValidateComponents(source, i, messages);
                }
                else
                {
                    RgC.U(source, messages, (RRz)elementSchema, WqE(), i, 0);
                }
            }
            // Leaves repetition 0 selected, whatever was current before the call.
            h(0);
        }

        /// <summary>
        /// Runs the same checks as the schema-based overload, but against a schema passed in;
        /// composite repetitions are checked on the field from GetFieldWithValue, which may first
        /// turn a plain value into a component.
        /// </summary>
        public void T(RpE repeated, int i, RgC source, RpC messages)
        {
            if (repeated == null || messages == null)
            {
                return;
            }
            if (repetitionCount > repeated.h())
            {
                messages.D(32, "Field " + this.WqN() + " has " + repetitionCount + " repetitions, but schema only allows " + repeated.h() + ".",
                    source.a(), source.M(), "000", "8", "12", i, source.a(i), source.r(i));
            }
            for (int m = 0; m < repetitionCount; m++)
            {
                h(m);
                if (repeated.e())
                {
                    RgC.g(source, messages, (Rpn)repeated, i, this.GetFieldWithValue());
                }
                else
                {
                    RgC.U(source, messages, (RRz)repeated, WqE(), i, 0);
                }
            }
            h(0);
        }

        public void e(int n, String s, int readFlags, RpC messages)
        {
            // Simple fields are skipped; for composites, composite.V runs once per repetition with
            // this field's width and decimals.
            if (elementSchema == null || messages == null || !WqR())
            {
                return;
            }
            Rpn composite = (Rpn)elementSchema;
            for (int m = 0; m < repetitionCount; m++)
            {
                h(m);
                composite.V(this, n, s, readFlags, this.width, this.decimals, messages);
            }
            h(0);
        }

        /// <summary>
        /// Returns component n of the current repetition, creating it when absent. When n lies past
        /// the end, a placeholder is appended for each missing index first, each with its schema
        /// entry, so indexes stay aligned: with two components and n = 4, indexes 2 and 3 are
        /// added, then 4. A null slot inside the range is replaced in place through g.
        /// </summary>
        private Rpq GetComponent(int n)
        {
            Rpw field = Wql();
            Rpn composite = (Rpn)elementSchema;
            int cnt = field.M();
            Rpq cf = null;
            if (n < cnt)
            {
                cf = field.S(n);
            }
            if (cf == null)
            {
                cf = new Rpq();
                ApplyComponentSchema(cf, composite, n);
                if (n < cnt)
                {
                    field.g(cf, n);
                }
                else
                {
                    for (int i = cnt; i < n; i++)
                    {
                        Rpq child = new Rpq();
                        ApplyComponentSchema(child, composite, i);
                        field.c(child);
                    }

                    field.c(cf);
                }
                // Re-reads the slot so the returned object is the one the field holds.
                cf = field.S(n);
            }
            return cf;
        }

        private int GetMaxComponents()
        {
            int var;
            if (elementSchema == null)
            {
                // With no schema, the limit is effectively unbounded.
                var = 999999999;
            }
            else
            {
                var = ((Rpn)elementSchema).a();
            }
            return var;
        }

        private void ApplyComponentSchema(Rpq cf, Rpn composite, int index)
        {
            // With no schema, the component is left without one.
            if (composite != null)
            {
                cf.w(composite.B(index));
            }
        }

        private void ValidateComponents(RgC source, int i, RpC messages)
        {
            // Turns bare values into first components before checking, even when no messages are
            // collected.
            EnsureComponentsFromValues();
            if (messages == null)
            {
                return;
            }
            Rpq cf = null;
            // Components are checked when WqJ is false, or when a first component exists and its
            // c() is false; cf is assigned inside this condition only when the short-circuit
            // reaches that part.
            if (!WqJ() || (WqG() > 0 && !(cf = X(0)).c()))
            {
                for (int m = 0; m < WqG(); m++)
                {
                    cf = X(m);
                    // Component positions in messages are 1-based.
                    cf.M(source, m + 1, messages);
                }
                if (elementSchema != null)
                {
                    Rpn composite = (Rpn)elementSchema;
                    // Only the first absent component, at index WqG(), is examined; if its
                    // schema's U() is false, message 13 reports it as required.
                    if (composite.a() > WqG())
                    {
                        RpE missingSchema = composite.B(WqG());
                        if (!missingSchema.U())
                        {
                            String es = "Component " + missingSchema.Q() + " is required, but it's missing.";
                            AddMessage(messages, 13, es, source, "1", i, width, decimals);
                        }
                    }
                }
            }
        }

        private void AddMessage(RpC msgs, int n, String str, RgC source, String lineOffs, int tlcAll, int width, int decimals)
        {
            msgs.D(n, str, source.a(), source.M(), "000", "8", lineOffs, tlcAll, width, decimals);
        }

        /// <summary>
        /// Returns the current repetition, or null if fetching it throws.
        /// </summary>
        private Rpw GetFieldWithValue()
        {
            Rpw field = null;
            try
            {
                field = Wql();
            }
            catch (Exception)
            { }
            // A repetition with no components but with a value gets that value wrapped as its
            // single component, which changes the stored field.
            if (field != null && field.M() <= 0 && !REu.U(WqE()))
            {
                Rpq component = new Rpq();
                component.T(WqE());
                field.c(component);
            }
            Rpw s = field;
            return s;
        }

        private void EnsureComponentsFromValues()
        {
            if (!WqR())
            {
                return;
            }
            Rpn composite = (Rpn)Wqx();
            RpE cSch = composite.B(0);
            // Also pads repetitions so that each value has a matching entry before it is read.
            int cc = values.Count;
            for (int c = 0; c < cc; c++)
            {
                while (repetitions.Count <= c)
                {
                    repetitions.Add(new Rpw());
                }
                Rpw f = (Rpw)repetitions[c];
                // Only repetitions with no components and a value for which REu.U is false are
                // converted; the new component takes the schema of the first composite entry.
                if (f.M() <= 0 && !REu.U(values[c]))
                {
                    Rpq cf = new Rpq();
                    cf.T(values[c]);
                    cf.f(cSch);
                    f.c(cf);
                }
            }
        }

        /// <summary>
        /// The copy holds every repetition, each with its value and copies of its components. The
        /// schema object is shared with the copy, not duplicated.
        /// </summary>
        public override Object Clone()
        {
            RpS s = new RpS();
            s.elementSchema = elementSchema;
            s.name = name;
            s.longName = longName;
            s.width = this.width;
            s.decimals = this.decimals;
            // This runs before the repetition lists are cleared, so the flag reaches only the
            // default repetition, which is then discarded; the copied components come from each
            // source component's own Clone.
            s.v(hideInInterface);
            s.repetitions.Clear();
            s.values.Clear();
            for (int c = 0; c < repetitionCount; c++)
            {
                Rpw source = (Rpw)repetitions[c];
                Rpw f = new Rpw();
                for (int i = 0; i < source.M(); i++)
                {
                    Rpq cf = source.S(i);
                    // Null component slots are copied as null, so component indexes match the
                    // source.
                    f.c(cf == null ? null : (Rpq)cf.Clone());
                }
                s.repetitions.Add(f);
                s.values.Add(values[c]);
            }
            s.repetitionCount = repetitionCount;
            // The copy keeps the same current repetition as the source.
            s.currentRepetition = currentRepetition;
            return s;
        }
    }
}
