/*
 * Provides the shared state of a column or value operand in an expression tree: name, type,
 * qualifier, label, parent expression, cached literal and select, result and position indexes. PX
 * resolves the operand once per instance. It either reads column metadata from the context or
 * turns a constant into a literal, and it builds the node that Rl uses. Pw then supplies a value
 * per row, using the cached literal for constants and the select index otherwise. Most flag
 * queries forward to the parent; Ri copies runtime state into a fresh subclass instance.
 */
using System;
using System.Reflection.Emit;

namespace dwo220T
{
    abstract class Paz : Pay
    {
        private PWn parent;

        private PWl literal;

        private gHW field;

        private string name;

        private string qualifier;

        private string label;

        private gfE type;

        private gnx node;

        private gHW resolver;

        private PbS.aX.ag tag;

        /// <summary>
        /// Indexes start at -1, meaning unassigned; Pw treats a negative select index as having no
        /// row value, and Pq returns null for a negative result index.
        /// </summary>
        private int selectIndex = -1;

        private int resultIndex = -1;

        private int position = -1;

        /// <summary>
        /// Set by the first PX call even when there is no field, so later calls do nothing.
        /// </summary>
        private bool executed = false;

        /// <summary>
        /// Once PX raises it, it stays raised; only Eh can clear it.
        /// </summary>
        private bool pseudoColumn = false;

        /// <summary>
        /// Stays -1 until Ri or F assigns a copy index.
        /// </summary>
        private int copyIndex = -1;

        public abstract void Eg(Pay other);

        public abstract Pkl Em(Pkl builder);

        protected abstract Paz hE();

        public abstract void gd();

        protected Paz(gHW resolver, gHW field, string name, gfE type, string qualifier, string label, PWn expr)
        {
            this.field = field;
            this.resolver = resolver;
            this.name = name;
            this.type = type;
            this.qualifier = qualifier;
            // A null label falls back to type.C(), and stays null when the type is also null.
            this.label = label == null ? type == null ? null : type.C() : label;
            parent = expr;
        }

        public Pay hw()
        {
            Pay temp = Ri(copyIndex, this.tag);
            return temp;
        }

        /// <summary>
        /// The new instance comes from hE, so name, type and similar values come from the subclass.
        /// This method copies literal, indexes and resolver, and applies the given copy index and
        /// tag; hw reuses this instance's own copy index and tag.
        /// </summary>
        public Pay Ri(int index, PbS.aX.ag newTag)
        {
            Paz temp = hE();
            temp.literal = literal;
            temp.resultIndex = resultIndex;
            temp.position = position;
            temp.selectIndex = selectIndex;
            temp.resolver = resolver;
            temp.copyIndex = index;
            temp.tag = newTag;
            Pay a = temp;
            return a;
        }

        private gnx CreateNode(string nodeName, int dataType, int length)
        {
            gnx b = new gnu(-1, "", "", "", "", nodeName, BY(), dataType, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return b;
        }

        public void Pd(object value){
        }
        public bool Pn(object candidate)
        {
            bool b1;
            // Matches by reference against the resolver; a null candidate never matches.
            b1 = candidate != null && resolver == candidate;
            return b1;
        }

        public bool Pn(gCx<object> candidates)
        {
            bool found = false;
            bool b2 = !(candidates == null);
            if (b2)
            {
                Pkx<object> enumerator = candidates.Q();
                try
                {
                    // Stops at the first match; a null list gives false.
                    while (!found && enumerator.MoveNext())
                    {
                        object item = enumerator.Current;
                        found = this.Pn(item);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return found;
        }

        public bool hv()
        {
            bool b1 = gtx.N(field);
            return b1;
        }

        public gHW hR()
        {
            gHW b0 = resolver;
            return b0;
        }

        /** Sets the expr that retrieves the value for this field.
	* @param e the new parent
	*/
        public void EB(PWn e)
        {
            parent = e;
        }
        protected void G(string s)
        {
            name = s;
        }
        public void EP(gfE newType)
        {
            this.type = newType;
            // The type is always replaced, but the label follows it only when the new type's C()
            // is non-empty, so a null or empty value keeps the old label.
            bool b2 = newType == null || newType.C() == null || !(newType.C().Length > 0);
            if (!b2)
            {
                label = newType.C();
            }
        }
        /** Returns the name of this column.
	* @return the name of this column
	*/
        public string hn()
        {
            string a = name;
            return a;
        }
        /** Returns the type used for this Column.
	* @return the type of this column
	*/
        public gfE hd()
        {
            gfE b0 = this.type;
            return b0;
        }
        /** Returns the qualifier for this column or null.
 * @return the qualifier for this column or null.
 */
        public string BY()
        {
            string b1 = qualifier;
            return b1;
        }
        public string Bc()
        {
            string b1 = label;
            return b1;
        }
        public virtual bool Bm()
        {
            // This and the following forwarding checks answer false when no parent is set.
            bool b1 = BB() != null && BB().Bm();
            return b1;
        }
        public virtual bool Bi()
        {
            bool b1 = BB() != null && BB().Bi();
            return b1;
        }
        public bool Bf()
        {
            bool b1 = BB() != null && BB().Bf();
            return b1;
        }
        public virtual bool Bh()
        {
            bool b0 = !(field == null);
            return b0;
        }
        public bool BK()
        {
            bool b1 = BB() != null && BB().BK();
            return b1;
        }
        public bool Bj()
        {
            bool b1 = BB() != null && BB().Bj();
            return b1;
        }
        public bool BT()
        {
            bool b1 = BB() != null && BB().BT();
            return b1;
        }
        /** Nop.
    * @param target ignored
    */
        public void PS(PiH target)
        {
        }
        public bool Bo()
        {
            bool b1 = BB() != null && BB().Bo();
            return b1;
        }
        /**
	* returns the parent expression, or null
	* if none is set yet.
	* @return current parent for this
	*/
        public virtual PWn BB()
        {
            PWn temp = parent;
            return temp;
        }
        public object BX()
        {
            // Needs literal to be set, normally by PX or Pw.
            object b0 = literal.BX();
            return b0;
        }
        /** nop.
    * @param value ignored
    */
        public void Pu(object value)
        {
        }
        /**
	* sets the runtime value
	* @param value new value to use
	*/
        public void Pl(object value)
        {
            // Without a literal, the value is dropped.
            bool b0 = literal == null;
            if (!b0)
            {
                literal.Pl(value);
            }
        }
        public virtual void PX(Pat context)
        {
            bool b0 = executed;
            if (!b0)
            {
                // Only operands with a field are resolved; otherwise node stays unset and only the
                // flags below change.
                b0 = !this.Bh();
                if (!b0)
                {
                    bool c1 = context.gY().mc();
                    // When hv() holds, the column name is looked up in the context and its type
                    // data builds the literal; otherwise the field's constant is converted through
                    // M.
                    b0 = !this.hv();
                    if (!b0)
                    {
                        gMa column = (gMa)field;
                        string columnName = column.D();
                        guP info = context.gY().BY(columnName);
                        Par value = new Par(info.p(), info.e(), info.D(), c1);
                        literal = value;
                        string text = value.ToString();
                        // The node length is the length of the literal's text; a value printing as
                        // 12345 gives 5.
                        node = CreateNode(info.O(), info.D(), text.Length);
                    }
                    else
                    {
                        gMW constant = field.EX();
                        // A null constant is shown as "<null>", and that text also sets the node
                        // length.
                        string text = constant.U("<null>");
                        literal = M(constant, text, c1);
                        string nodeName = BY();
                        // The node is named by the qualifier, or by the constant's text when the
                        // qualifier is null or empty.
                        if (!(nodeName != null && nodeName.Length != 0))
                        {
                            nodeName = text;
                        }
                        node = CreateNode(nodeName, constant.p(), text.Length);
                    }
                }
                // This is the only place where the pseudo flag is raised: it is set when the
                // node's IsPseudoColumn property matches "true" through Pfr.vg.
                pseudoColumn = pseudoColumn || node != null && Pfr.vg(node.qj("IsPseudoColumn"), "true");
                executed = true;
            }
        }
        public static string t = "@Const@";
        public static PWl M(gMW value, string text, bool flag)
        {
            gMo kind = value.N();
            int dataType = value.p();
            PWl result;
            if (kind == gMo.Q)
            {
                result = new Par(value.C() == null ? null : (object)value.F(false), text, dataType, false);
            }
            else if (kind == gMo.I)
            {
                object date = value.C();
                // A DateTime is wrapped in xE before it is stored.
                if (date is DateTime)
                {
                    date = new xE((DateTime)date);
                    result = new Par(date, text, dataType, false);
                }
                else
                {
                    result = new Par((object)(value.C() == null ? null : value.r((xE)null)), text, dataType, flag);
                }
            }
            else if (kind == gMo.B)
            {
                result = new Par(value.C() == null ? null : value.t((object)0.0), text, dataType, false);
            }
            else if (kind == gMo.M)
            {
                result = Par.O;
            }
            else if (kind == gMo.N)
            {
                result = new Par((object)value.U((string)null), text, dataType, false);
            }
            else
            {
                result = new Par(value.C(), text, dataType, false);
            }
            return result;
        }
        public virtual PWl Pw(Pag row)
        {
            PWl b0;
            // A pseudo column without a select index has no value and yields Par.O.
            bool b2 = !this.gn() || !(selectIndex < 0);
            if (!b2)
            {
                b0 = Par.O;
            }
            else if (Bh())
            {
                b0 = literal;
            }
            else if (selectIndex >= 0)
            {
                // The row value is cached in literal, so later BX, SZ and BP calls see the last
                // row read; for example, selectIndex 2 reads row.wj(2).
                literal = row.wj(selectIndex);
                b0 = literal;
            }
            else
            {
                b0 = Par.O;
            }
            return b0;
        }
        public virtual PWl Pq(Pag row)
        {
            // Null when the result index is negative, or the row is null or too short: resultIndex
            // 3 with Count 3 gives null.
            PWl b0 = resultIndex < 0 || row == null || row.Count <= resultIndex ? null :
            row.wj(resultIndex);
            return b0;
        }
        public virtual int SZ(PWl other, PiE comparer)
        {
            // A missing literal sorts below any value and a missing other sorts above it, while
            // two missing values compare equal. Only when both exist does the literal's own
            // comparison decide.
            int b0 = literal == null ? (other == null ? 0 : int.MinValue + 1) :
            (other == null ? int.MaxValue : literal.SZ(other, comparer));
            return b0;
        }
        public void EE(int index)
        {
            selectIndex = index;
        }
        public int hX()
        {
            int b0 = selectIndex;
            return b0;
        }
        /** Sets the index in the ResultSet for this Pay
	* @param index index in ResultSet
	*/
        public void PR(int index)
        {
            resultIndex = index;
        }
        public int BA()
        {
            int b1 = resultIndex;
            return b1;
        }

        public void Pv(int index)
        {
            // With a parent, the position is passed up and not stored here, so BZ reflects only
            // positions set on operands without a parent.
            bool b0 = BB() == null;
            if (!b0)
            {
                BB().Pv(index);
            }
            else
            {
                position = index;
            }
        }
        public int BZ()
        {
            int b1 = position;
            return b1;
        }
        public bool Bw()
        {
            bool b1 = literal == null || literal.Bw();
            return b1;
        }
        public int Bq()
        {
            // Without a literal, these queries fall back to defaults: PWt.he.B.L() here and -99 in
            // BP.
            int b1 = literal == null ? PWt.he.B.L() : literal.Bq();
            return b1;
        }
        public virtual int BP()
        {
            int b1 = literal == null ? -99 : literal.BP();
            return b1;
        }
        public virtual void Ru(PWk previous, PWk replacement)
        {
        }
        /** Returns the children iff this is a {@link PWk PWk},
	* returns null otherwise.
	* @return children if any or null
	*/
        public virtual gCx<PWk> Bg()
        {
            // Returning null marks the operand as a leaf, which Pak.Replace looks up for
            // substitution.
            gCx<PWk> a = null;
            return a;
        }
        public bool Rd(PWn other, Pat context)
        {
            if (other is Pay)
            {
                Pay column = (Pay)other;
                // Two hv() operands match only when their column names are equal; if only one is
                // hv(), they differ.
                if (this.hv() || column.hv())
                {
                    if (this.hv() && column.hv())
                    {
                        gMa c0 = (gMa)this.hS();
                        gMa c2 = (gMa)column.hS();
                        return Pfr.vg(c0.D(), c2.D());
                    }
                    return false;
                }
                // Operands differ when exactly one has a field. With fields on both, each is
                // resolved and they are compared by value through SZ; without fields, name and
                // type C() must both match.
                if (this.Bh() ^ column.Bh())
                {
                    return false;
                }
                if (this.Bh())
                {
                    PX(context);
                    column.PX(context);
                    return this.SZ(column, context.gY()) == 0;
                }
                if (!(Pfr.vg(this.hn(), column.hn()) && Pfr.vg(this.hd().C(), column.hd().C())))
                {
                    return false;
                }
            }
            else if (!Pfr.vg(BE(), other.BE()))
            {
                // A non-Pay expression must have the same BE() name; checks that pass here are
                // finished by PWu.C.
                return false;
            }
            return PWu.C(this, other, context);
        }
        public void PP(PWl value)
        {
        }
        public PWl gl()
        {
            PWl a = null;
            return a;
        }
        public string BE()
        {
            string a = hn();
            return a;
        }
        public gHW hS()
        {
            gHW a = field;
            return a;
        }
        /** Returns itself as array.
	* @return this Condition as array
	*/
        public PWn[] gu()
        {
            PWn[] a = { this };
            return a;
        }
        public virtual gnx Rl(int selectIndex, int itemCount)
        {
            // Needs node, which is set by PX or Rm.
            gnx b0 = gnu.P(selectIndex, node.Bl(), node.EY(), node.Bd(), node.Ec(), node);
            return b0;
        }
        public void Rm(int index, gnx source)
        {
            string c0, c1;
            bool b2;
            // A name of "*" is replaced, for both name and qualifier, from source.Ec().
            bool b3 = !Pfr.vg(hn(), "*");
            if (!b3)
            {
                name = source.Ec();
                qualifier = source.Ec();
            }
            selectIndex = index;
            c0 = Bc();
            // For PbS.aY instances, or labels with the fixed prefix tested here, the name and the
            // node's type and label text come from source; otherwise they come from this operand's
            // type and label.
            b2 = this is PbS.aY || !Pfr.gK(c0) && c0.StartsWith("mq1234567890");
            b3 = !b2;
            if (!b3)
            {
                name = source.Bd();
                c1 = source.Bl();
                c0 = source.EY();
            }
            else
            {
                c1 = hd().W();
                c0 = Bc();
            }
            node = gnu.P(source.EA(), c1, c0, BE(),  BY(), source);
        }
        public bool gn()
        {
            bool b0 = pseudoColumn;
            return b0;
        }
        /** set the value for gn()
	* @param value new val */
        public void Eh(bool value)
        {
            this.pseudoColumn = value;
        }
        public virtual bool gS()
        {
            bool b0 = false;
            return b0;
        }
        public int hq()
        {
            int b0 = copyIndex;
            return b0;
        }
        protected void F(int index)
        {
            copyIndex = index;
        }
        public PbS.aX.ag hP()
        {
            PbS.aX.ag temp = this.tag;
            return temp;
        }
    }
}
