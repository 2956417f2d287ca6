/*
 * Builds expression-tree nodes for column references, constants and parameters, a logical AND/OR
 * node, and a string-keyed table of wrapping columns. XjH holds the shared node state (value,
 * column and result indexes, position, scope). Its AS fills the value from a parameter or literal
 * source, and Ax either returns that value or reads a row slot chosen by columnIndex. XjM wraps
 * another XjS, takes its place under the old parent, and evaluates against a row handed to it
 * through R. Xjy registers its XjM columns in an Xjo keyed by qualifier and alias, then walks
 * expressions and swaps matching leaf nodes for those columns; only l fills that map.
 */
using System;
using System.Collections;

namespace ks230A
{
	/// <summary>
	/// Abstract base that pairs a named node with a PQl source, which Qc hands back; subclasses
	/// supply Qu.
	/// </summary>
	internal abstract class Xji : XMa, Xjv, XMy, XMi, XMv, XMP
	{
		private PQl source;

		public Xji(string name, XMi parent, PQl source)
			: base(name, parent)
		{
			this.IB(source);
			this.source = source;
		}

		public abstract PNl Qu();

		/// <summary>
		/// Builds column metadata with the qualifier, or empty text when there is none, in both
		/// qualifier slots, and takes the name and alias from wM and wN; the other arguments are
		/// the same on every call.
		/// </summary>
		protected override Pzi Mc(int index, int extra)
		{
			string qualifier = this.wY();
			Pzi info;
			if (qualifier == null)
			{
				qualifier = "";
			}
			info = new Pzr(index, "", "", qualifier, qualifier, this.wM(), this.wN(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return info;
		}

		public PQl Qc()
		{
			PQl result;
			result = this.source;
			return result;
		}
	}

	/// <summary>
	/// The logical operator comes from the source expression; the optional target drives wT and the
	/// qualifier that wY reports.
	/// </summary>
	internal class Xju : Xji, XMi, XMv
	{
		private PNy operatorType;
		private bool forced;
		private PNl target;

		public Xju(PQC expression, XMi parent, PNl target, bool forced)
			: base("LOGICAL", parent, expression)
		{
			this.operatorType = expression.C();
			this.target = target;
			this.forced = forced;
		}

		public override PNl Qu()
		{
			PNl result;
			result = this.target;
			return result;
		}

		public PNy C()
		{
			PNy result;
			result = this.operatorType;
			return result;
		}

		/// <summary>
		/// Both operand values known means they are folded through Mx, and neither known leaves the
		/// node as it is. A single known value goes to AM only for AND when it equals XMo.c, or for
		/// OR when it equals XMo.S; any other single value gives no result.
		/// </summary>
		public override void AS(Xoe context)
		{
			base.AS(context);
			XMP left = this.t().wO();
			XMP right = this.H().wO();
			XMP known;
			if ((left == null) && (right == null))
			{
				return;
			}
			if ((left != null) && (right != null))
			{
				this.AM(this.Mx(left, right));
			}
			else
			{
				// Exactly one side is non-null here, so known picks that side.
				known = (left != null) ? left : right;
				if ((this.C() == PNy.AND && known.Equals(XMo.c)) ||
					(this.C() == PNy.OR && known.Equals(XMo.S)))
				{
					this.AM(known);
				}
			}
		}

		/// <summary>
		/// AND goes to XMo.l and OR to XMo.b; any other operator fails the XaS.s check and falls
		/// back to XMo.P.
		/// </summary>
		protected override XMP Mx(XMP left, XMP right)
		{
			XMP result;
			if (this.C() == PNy.AND)
			{
				result = XMo.l(left, right);
			}
			else if (this.C() == PNy.OR)
			{
				result = XMo.b(left, right);
			}
			else
			{
				XaS.s(false, "Not expected logical operator " + this.operatorType);

				result = XMo.P;
			}
			return result;
		}

		protected override XMP Mr(XMP left, XMP right)
		{
			XMP result = this.Mx(left, right);
			return result;
		}

		/// <summary>
		/// forced makes wA true even when the base reports false.
		/// </summary>
		public override bool wA()
		{
			bool result = base.wA() || this.forced;
			return result;
		}

		public override bool wI()
		{
			bool result = true;
			return result;
		}

		public override bool wT()
		{
			// Having a target is enough; otherwise the base decides.
			bool result = this.target != null || base.wT();
			return result;
		}

		public override string wY()
		{
			// Null when there is no target or its a() is null; otherwise the g() of that a().
			string result = (this.target == null) ? null : ((this.target.a() == null) ? null : this.target.a().g());
			return result;
		}
	}

	/// <summary>
	/// Holds a list of XjM columns and a lazily created Xjo that maps qualifier/alias keys to them.
	/// </summary>
	internal class Xjy
	{
		private PjN<XjM> columns;
		private Xjo columnMap;

		public Xjy(PjN<XjM> columns)
		{
			this.columns = columns;
		}

		/// <summary>
		/// Depth-first walk: a node whose wV is non-null recurses into each child, and only leaves
		/// are looked up in columnMap. A match replaces the leaf in its parent via rB, which needs
		/// the leaf to have a parent and be an XMy. columnMap must already exist here.
		/// </summary>
		private void Relink(XMi expression)
		{
			if (expression.wV() != null)
			{
				lXr<XMy> children = expression.wV().n();
				try {
					while (children.MoveNext())
					{
						XMy child = children.get_Current();

						this.Relink(child);
					}
				} finally { if (children != null) { ((System.IDisposable)children).Dispose(); } }
			}
			else
			{
				XMy replacement = this.columnMap.U(expression);
				if ((replacement != null) && (expression.wG() != null) && expression is XMy)
				{
					expression.wG().rB((XMy) expression, replacement);
				}
			}
		}

		/// <summary>
		/// Registers each column in the map before analyzing it; a later column with the same key
		/// overwrites an earlier one.
		/// </summary>
		public void l(Xoe context)
		{
			if (this.columnMap == null)
			{
				this.columnMap = new Xjo();
			}

			lXr<XjM> iterator = this.columns.n();
			try {
				while (iterator.MoveNext())
				{
					XjM column = iterator.get_Current();

					this.columnMap.F(column);
					column.AS(context);
				}
			} finally { if (iterator != null) { ((System.IDisposable)iterator).Dispose(); } }
		}

		/// <summary>
		/// Hands the same row to every column so that their Ax calls read from it; this creates the
		/// map but adds no entries.
		/// </summary>
		public void g(XMM row)
		{
			if (this.columnMap == null)
			{
				this.columnMap = new Xjo();
			}

			lXr<XjM> iterator = this.columns.n();
			try {
				while (iterator.MoveNext())
				{
					XjM column = iterator.get_Current();

					column.R(row);
				}
			} finally { if (iterator != null) { ((System.IDisposable)iterator).Dispose(); } }
		}

		public PjN<XjM> U()
		{
			PjN<XjM> result = this.columns;
			return result;
		}

		/// <summary>
		/// Runs Relink on each expression in index order.
		/// </summary>
		public void R(PjN<XMi> expressions)
		{
			for (int index = 0; index < expressions.AT(); index++)
			{
				XMi expression = expressions.Jw(index);

				this.Relink(expression);
			}
		}
	}

	/// <summary>
	/// Base for reference nodes: a node with a source holds a constant or parameter value, and one
	/// without a source reads its value from a row slot.
	/// </summary>
	internal abstract class XjH : XjS, XMy, XMi, XMv, XMP
	{
		public static String W = "@Const@";
		private XMi parent;
		private XMP value;
		private Pot source;
		private String name;
		private String alias;
		private String qualifier;
		private PdM table;
		/// <summary>
		/// -1 marks an index or position that is not yet assigned; Ax and Ar test for negative
		/// values.
		/// </summary>
		private int columnIndex = -1;
		private int resultIndex = -1;
		private int position = -1;
		private bool analyzed = false;
		private Pzi columnInfo;
		private bool pseudoColumn = false;
		private Pot origin;
		private int scopeId = -1;
		private Xdo scope;

		protected XjH(Pot origin, Pot source, String name, PdM table, String alias, String qualifier, XMi parent)
		{
			this.source = source;
			this.origin = origin;
			this.name = name;
			this.table = table;
			this.alias = alias;
			// An explicit qualifier wins; otherwise the table's g() is used, and null when there
			// is no table either.
			this.qualifier = (qualifier == null) ? ((table == null) ? null : table.g()) : qualifier;
			this.parent = parent;
		}

		public XjS QJ()
		{
			XjS result = this.Me(this.scopeId, this.scope);
			return result;
		}

		/// <summary>
		/// QT builds the subclass copy, then the value, indexes, position and origin are carried
		/// over and the new scope is set. analyzed and columnInfo are not copied, so the copy runs
		/// AS afresh.
		/// </summary>
		public XjS Me(int newScopeId, Xdo newScope)
		{
			XjH copy = this.QT();
			copy.value = this.value;
			copy.resultIndex = this.resultIndex;
			copy.position = this.position;
			copy.columnIndex = this.columnIndex;
			copy.origin = this.origin;
			copy.scopeId = newScopeId;
			copy.scope = newScope;
			XjS result = copy;
			return result;
		}

    	protected abstract XjH QT();

    	public abstract void TT(XjS other);

    	public abstract lly Te(lly builder);

		public abstract void wB();

		/// <summary>
		/// Metadata for a constant column: index -1, empty schema, table and qualifier slots, the
		/// given name, data type and size, and the alias from wN.
		/// </summary>
		private Pzi CreateColumnInfo(String columnName, int dataType, int size)
		{
			Pzi result = new Pzr(-1, "", "", "", "", columnName, this.wN(), dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return result;
		}

		public void IB(object item)
		{
		}

		/// <summary>
		/// Matches origin by reference identity, not by value; null never matches.
		/// </summary>
		public virtual bool IZ(object item)
		{
			bool result = (item != null && (this.origin == item));
			return result;
		}

		/// <summary>
		/// False for a null list; true as soon as one item matches origin.
		/// </summary>
		public bool IZ(PjN<object> items)
		{
			if (items == null)
			{
				return false;
			}
			lXr<object> iterator = items.n();
			try {
				while (iterator.MoveNext())
				{
					object item = iterator.get_Current();

					if (this.IZ(item))
					{
						return true;
					}
				}
			} finally { if (iterator != null) { ((System.IDisposable)iterator).Dispose(); } }
			return false;
		}

		/// <summary>
		/// When this is true, AS and ML treat source as a PwF parameter.
		/// </summary>
		public bool QG()
		{
			bool result = PtX.y(this.source);
			return result;
		}

		public Pot QM()
		{
			Pot result = this.origin;
			return result;
		}

		public void TA(XMi newParent)
		{
			this.parent = newParent;
		}

		protected void v(String newName)
		{
			this.name = newName;
		}

		/// <summary>
		/// Always stores the table, but replaces the qualifier only when the table's g() is
		/// non-empty, so a table without one keeps the old qualifier.
		/// </summary>
		public void TJ(PdM newTable)
		{
			this.table = newTable;
			if (newTable != null)
			{
				if (newTable.g() != null)
				{
					if (newTable.g().Length > 0)
					{
						this.qualifier = newTable.g();
					}
				}
			}
		}

		public String Qx()
		{
			String result = this.name;
			return result;
		}

		public PdM QS()
		{
			PdM result = this.table;
			return result;
		}

		public String wN()
		{
			String result = this.alias;
			return result;
		}

		public String wY()
		{
			String result = this.qualifier;
			return result;
		}

		/// <summary>
		/// These flag queries climb the parent chain and report false at a node with no parent.
		/// </summary>
		public virtual bool wI()
		{
			bool result = ((this.wG() != null) && this.wG().wI());
			return result;
		}

		public virtual bool wA()
		{
			bool result = ((this.wG() != null) && this.wG().wA());
			return result;
		}

		public bool wT()
		{
			bool result = ((this.wG() != null) && this.wG().wT());
			return result;
		}

		public virtual bool wJ()
		{
			bool result = (this.source != null);
			return result;
		}

		public bool we()
		{
			bool result = ((this.wG() != null) && this.wG().we());
			return result;
		}

		public bool wQ()
		{
			bool result = ((this.wG() != null) && this.wG().wQ());
			return result;
		}

		public bool wD()
		{
			bool result = ((this.wG() != null) && this.wG().wD());
			return result;
		}

		public bool wf()
		{
			bool result = ((this.wG() != null) && this.wG().wf());
			return result;
		}

		public void AL(Xoj item)
		{
		}

		public bool ww()
		{
			bool result = ((this.wG() != null) && this.wG().ww());
			return result;
		}

		public virtual XMi wG()
		{
			XMi result = this.parent;
			return result;
		}

		public object wL()
		{
			object result = this.value.wL();
			return result;
		}

		public void Ip(object item)
		{
		}

		/// <summary>
		/// Forwards only when a value exists.
		/// </summary>
		public void IO(object item)
		{
			if (this.value != null)
			{
				this.value.IO(item);
			}
		}

		/// <summary>
		/// Runs once per node because of the analyzed flag. A parameter takes its value and
		/// metadata from the context entry named by the parameter. A literal builds its value
		/// through U and uses the alias as the column name, or the literal text when the alias is
		/// empty. The text length becomes the column size, e.g. text 12345 gives size 5.
		/// </summary>
		public virtual void AS(Xoe context)
		{
			if (this.analyzed)
			{
				return;
			}

			if (this.wJ())
			{
				bool flag = context.fu();
				if (this.QG())
				{
					PwF parameter = (PwF) this.source;
					String parameterName = parameter.i();
					XFl parameterInfo = context.eu(parameterName);
					XMb parameterValue = new XMb(parameterInfo.k(), parameterInfo.C(), parameterInfo.l(), flag);
					this.value = parameterValue;
					String text = parameterValue.ToString();
					this.columnInfo = this.CreateColumnInfo(parameterInfo.R(), parameterInfo.l(), text.Length);
				}
				else
				{
					Pdz literal = this.source.AZ();
					String literalText = literal.a("<null>");
					this.value = U(literal, literalText, flag);
					String columnName = this.wN();
					if (columnName == null || columnName.Length == 0)
					{
						columnName = literalText;
					}
					this.columnInfo = this.CreateColumnInfo(columnName, literal.R(), literalText.Length);
				}
			}
			// pseudoColumn stays true once set, and is also set when the metadata's IsPseudoColumn
			// entry matches "true" under XwH.l.
			this.pseudoColumn = this.pseudoColumn || ((this.columnInfo != null) && XwH.l(this.columnInfo.ID("IsPseudoColumn"), "true"));
			this.analyzed = true;
		}

		/// <summary>
		/// Chooses the stored object by literal type: binary uses P(false), double keeps uS or yr
		/// objects as they are and otherwise converts through j, bigint converts through W(0d),
		/// float through a, and others keep P(). Boolean ignores the literal and returns XMb.q. A
		/// null P() gives a null object for binary, double and bigint. Only the double branch
		/// passes flag on.
		/// </summary>
		public static XMP U(Pdz literal, String text, bool flag)
		{
			PwP type = literal.l();
			int dataType = literal.R();
			XMP result;
			if (type == PwP.HIVE_BINARY)
			{
				result = new XMb((literal.P() == null) ? null : ((object) literal.P(false)), text, dataType, false);
			}
			else if (type == PwP.HIVE_DOUBLE)
			{
				object raw = literal.P();
				if (raw is uS || raw is yr)
				{
					result = new XMb(raw, text, dataType, flag);
				}
				else
				{
					result = new XMb((raw == null) ? null : ((object) literal.j(null)), text, dataType, flag);
				}
			}
			else if (type == PwP.HIVE_BIGINT)
			{
				result = new XMb((literal.P() == null) ? null : literal.W(0d), text, dataType, false);
			}
			else if (type == PwP.HIVE_BOOLEAN)
			{
				result = XMb.q;
			}
			else if (type == PwP.HIVE_FLOAT)
			{
				result = new XMb((object) literal.a((string) null), text, dataType, false);
			}
			else
			{
				result = new XMb((object) literal.P(), text, dataType, false);
			}
			return result;
		}

		/// <summary>
		/// A pseudo column without a row slot yields XMb.q. A sourceless node copies the slot at
		/// columnIndex into value, so value keeps the last row read; with no slot it yields XMb.q.
		/// A node with a source returns the value set by AS.
		/// </summary>
		public virtual XMP Ax(XMM row)
		{
			if (this.wZ() && this.columnIndex < 0)
			{
				return XMb.q;
			}
			if (!this.wJ())
			{
				if (this.columnIndex >= 0)
				{
					this.value = row.Jw(this.columnIndex);
				}
				else
				{
					return XMb.q;
				}
			}
			return this.value;
		}

		public virtual XMP Ar(XMM row)
		{
			// Null unless resultIndex is set and inside the row; e.g. resultIndex 3 with a 3-entry
			// row gives null.
			XMP result = (this.resultIndex >= 0 && row != null && row.Count > this.resultIndex) ? row.Jw(this.resultIndex) : null;
			return result;
		}

		public virtual int rO(XMP other, Xoe context)
		{
			// Null sorts first: an own null against a set other gives -int.MaxValue, a set own
			// value against a null other gives int.MaxValue, and both null give 0; otherwise the
			// values compare themselves.
			int result = (this.value == null) ? ((other == null) ? 0 : -int.MaxValue) : ((other == null) ? int.MaxValue : this.value.rO(other, context));
			return result;
		}

		public void TI(int index)
		{
			this.columnIndex = index;
		}

		public int QV()
		{
			int result = this.columnIndex;
			return result;
		}

		public void Ac(int index)
		{
			this.resultIndex = index;
		}

		public int wK()
		{
			int result = this.resultIndex;
			return result;
		}

		/// <summary>
		/// The position is passed up the parent chain, and only a parentless node stores it, so wh
		/// on a child keeps -1 unless it was set while the child had no parent.
		/// </summary>
		public void Au(int newPosition)
		{
			if (this.wG() != null)
			{
				this.wG().Au(newPosition);
			}
			else
			{
				this.position = newPosition;
			}
		}

		public int wh()
		{
			int result = this.position;
			return result;
		}

		public bool wc()
		{
			// A node with no value counts as wc true.
			bool result = this.value == null || this.value.wc();
			return result;
		}

		public int wu()
		{
			int result = (this.value == null) ? XMX.uV.R.a() : this.value.wu();
			return result;
		}

		public virtual int wS()
		{
			int result = (this.value == null) ? -99 : this.value.wS();
			return result;
		}

		public virtual void rB(XMy oldChild, XMy newChild)
		{
		}

		/// <summary>
		/// Null marks a leaf, which Xjy.Relink uses to stop recursing.
		/// </summary>
		public virtual PjN<XMy> wV()
		{
			PjN<XMy> result = null;
			return result;
		}

		/// <summary>
		/// Parameters match only other parameters with the same name. A constant never matches a
		/// non-constant, and two constants are analyzed and compared with rO == 0. Two column
		/// references need the same name and the same table g(). Those, and non-XjS nodes with the
		/// same wM, are then checked by XMu.a.
		/// </summary>
		public bool ML(XMi other, Xoe context)
		{
			if ((other is XjS))
			{
				XjS reference = (XjS) other;
				if (this.QG() || reference.QG())
				{
					if (this.QG() && reference.QG())
					{
						PwF ownParameter = (PwF) this.Qr();
						PwF otherParameter = (PwF) reference.Qr();
						return XwH.l(ownParameter.i(), otherParameter.i());
					}
					return false;
				}
				// Exclusive or: one side has a source and the other does not.
				if (this.wJ() ^ reference.wJ())
				{
					return false;
				}
				if (this.wJ())
				{
					this.AS(context);
					reference.AS(context);
					return this.rO(reference, context) == 0;
				}
				if (!XwH.l(this.Qx(), reference.Qx()) || !XwH.l(this.QS().g(), reference.QS().g()))
				{
					return false;
				}
			}
			else
			{
				if (!XwH.l(this.wM(), other.wM()))
				{
					return false;
				}
			}
			return XMu.a(this, other, context);
		}

		public void AM(XMP item)
		{
		}

		public XMP wO()
		{
			XMP result = null;
			return result;
		}

		public String wM()
		{
			String result = this.Qx();
			return result;
		}

		public Pot Qr()
		{
			Pot result = this.source;
			return result;
		}

		/// <summary>
		/// A leaf lists itself as its only element.
		/// </summary>
		public XMi[] wp()
		{
			XMi[] result;
			XMi[] items = new XMi[1];
			items[0] = this;
			result = items;
			return result;
		}

		/// <summary>
		/// Throws when neither AS nor Mw set column metadata; the message prefixes the name with
		/// the table's g() or y(), depending on AW(). Otherwise returns a copy of the metadata
		/// re-indexed to index.
		/// </summary>
		public virtual Pzi rZ(int index, int extra)
		{
			if (this.columnInfo == null)
			{
				String fullName = (this.table == null) ? this.name : (((this.table.AW()) ? this.table.g() : this.table.y()) + "."+this.name);
				throw new System.Exception("Object with name " + fullName + " is not existing ");
			}
			Pzi result = Pzr.B(index, this.columnInfo.s(), this.columnInfo.Te(), this.columnInfo.i(), this.columnInfo.TQ(), this.columnInfo);
			return result;
		}

		/// <summary>
		/// Binds the node to a result column. A "*" name takes its name and alias from info.TQ().
		/// Xdj.lX nodes, and qualifiers that start with the literal prefix in the code, take their
		/// name, schema and table from info; the rest keep their table's y() and their own
		/// qualifier.
		/// </summary>
		public void Mw(int index, Pzi info)
		{
			if (XwH.l(this.Qx(), "*"))
			{
				this.name = info.TQ();
				this.alias = info.TQ();
			}
			this.columnIndex = index;
			String tableName = this.wY();
			bool fromInfo = (this is Xdj.lX ||
					(!XwH.t(tableName) && tableName.StartsWith("mq1234567890")));
			String schema;
			if (fromInfo)
			{
				this.name = info.i();
				schema = info.s();
				tableName = info.Te();
			}
			else
			{
				schema = this.QS().y();
				tableName = this.wY();
			}
			this.columnInfo = Pzr.B(info.j(), schema, tableName, this.wM(), this.wN(), info);
		}

		public bool wZ()
		{
			bool result = this.pseudoColumn;
			return result;
		}

		public void Tw(bool isPseudoColumn)
		{
			this.pseudoColumn = isPseudoColumn;
		}

		public virtual bool eL()
		{
			bool result = false;
			return result;
		}

		public int QI()
		{
			int result = this.scopeId;
			return result;
		}

		protected void E(int newScopeId)
		{
			this.scopeId = newScopeId;
		}

		public Xdo QA()
		{
			Xdo result = this.scope;
			return result;
		}
	}

	/// <summary>
	/// Concrete column reference; its copy constructor carries the fields that XjH.Me does not set
	/// itself.
	/// </summary>
	internal class Xjk : XjH
	{
		/// <summary>
		/// Copies the identity fields through the main constructor, then the result index, position
		/// and pseudo flag; Au forwards the position to the copied parent when there is one.
		/// </summary>
		protected Xjk(XjS other)
			: this(other.QM(), other.Qr(), other.Qx(), other.QS(), other.wN(), other.wY(), other.wG())
		{
			this.Ac(other.wK());
			this.Au(other.wh());
			this.Tw(other.wZ());
		}

		/// <summary>
		/// Origin is the column, source comes from Tc, name from X and alias from k, and the
		/// qualifier is left to the table; the pseudo flag comes from the definition's
		/// IsPseudoColumn metadata.
		/// </summary>
		public Xjk(Por column, XMi parent, PdM table)
			: this(column, column.Tc(), column.X(), table, column.k(), null, parent)
		{
			Poz definition = column.E();
			if (definition != null)
			{
				Pzi info = definition.l();
				if (info != null)
				{
					this.Tw(XwH.l(info.ID("IsPseudoColumn"), "true"));
				}
			}
		}

		protected Xjk(Pot origin, Pot source, String name, PdM table, String alias, String qualifier, XMi parent)
			: base(origin, source, name, table, alias, qualifier, parent)
		{
		}

		/// <summary>
		/// Takes over the other node's scope, name and table unless the other reports wI. When both
		/// share a scope id, Xdj.W is called first with the current name and table.
		/// </summary>
		public override void TT(XjS other)
		{
			if (other.wI())
			{
				return;
			}
			if (this.QI() == other.QI())
			{
				Xdj.W(this.Qx(), this.QS());
			}
			this.E(other.QI());
			this.v(other.Qx());
			this.TJ(other.QS());
		}

		protected override XjH QT()
		{
			XjH result = new Xjk((XjS) this);
			return result;
		}

		public override String ToString()
		{
			String result =
				"<" +
				this.Qx() +
				":" +
				this.QS() +
				":" +
				this.wY() +
				">";
			return result;
		}

		/// <summary>
		/// Writes [qualifier].[name], or [name] alone when XwH.t reports the qualifier empty; e.g.
		/// qualifier t and name c give [t].[c].
		/// </summary>
		public override lly Te(lly builder)
		{
			lly result;
			if (!XwH.t(this.wY()))
			{
				builder = X(builder, this.wY()).ff(".");
			}
			result = X(builder, this.Qx());
			return result;
		}

		public override void wB()
		{
		}

		/// <summary>
		/// Passes the identifier through Pwd.i with the bracket characters, then wraps it in
		/// brackets.
		/// </summary>
		public static lly X(lly builder, String identifier)
		{
			identifier = Pwd.i(identifier, "[", "]");
			builder.ff("[").ff(identifier).ff("]");
			lly result = builder;
			return result;
		}
	}

	/// <summary>
	/// Construction makes the wrapper the reference's parent and replaces the reference under its
	/// old parent via rB. Evaluation uses the row set by R, not the row passed to Ax.
	/// </summary>
	internal class XjM : Xjk
	{
		private XjS target;
		private XMM row;

		public XjM(XjS reference)
			: base(reference)
		{
			XMi oldParent = reference.wG();
			reference.TA(this);
			if (oldParent != null)
			{
				oldParent.rB(reference, this);
			}
			this.target = reference;
		}

		public override void AS(Xoe context)
		{
			this.target.AS(context);
		}

		/// <summary>
		/// Until R supplies a row this yields XMb.q; currentRow is ignored.
		/// </summary>
		public override XMP Ax(XMM currentRow)
		{
			XMP result = (this.row == null) ? XMb.q : base.Ax(this.row);
			return result;
		}

		public override bool wJ()
		{
			bool result = this.target.wJ();
			return result;
		}

		/// <summary>
		/// The copy wraps the same target again, which re-parents that target to the copy.
		/// </summary>
		protected override XjH QT()
		{
			XjH result = new XjM((XjS) target);
			return result;
		}

		/// <summary>
		/// The target is the only child, so Relink walks through the wrapper to the wrapped node.
		/// </summary>
		public override PjN<XMy> wV()
		{
			PjN<XMy> children = new PjN<XMy>();
			children.Add(this.target);
			PjN<XMy> result = children;
			return result;
		}

		/// <summary>
		/// Swaps the target only when oldChild is the current target by reference and newChild is
		/// an XjS.
		/// </summary>
		public override void rB(XMy oldChild, XMy newChild)
		{
			if ((oldChild != (object) target) || !(newChild is XjS))
			{
				return;
			}
			this.target = (XjS) newChild;
		}

		public override XMi wG()
		{
			XMi result = base.wG();
			return result;
		}

		public void R(XMM newRow)
		{
			this.row = newRow;
		}

		public XjS R()
		{
			XjS result = this.target;
			return result;
		}
	}

	/// <summary>
	/// Hashtable with typed accessors: writes and removes go through a synchronized wrapper of the
	/// table itself, while reads go to the table directly.
	/// </summary>
	internal class Xjj<TKey, TValue> : System.Collections.Hashtable
	{
		private readonly System.Collections.Hashtable synchronizedView;

		public Xjj()
		{
			this.synchronizedView = System.Collections.Hashtable.Synchronized((System.Collections.Hashtable)this);
		}

		public TValue s(TKey key)
		{
			// A missing key yields null from the table, which is returned as default.
			object stored = base[key];
			TValue result = stored != null ? (TValue) stored : default(TValue);
			return result;
		}

		/// <summary>
		/// Stores the value and returns what the key held before, or default when it held nothing.
		/// </summary>
		public virtual TValue C(TKey key, TValue value)
		{
			object previous = base[key];
			this.synchronizedView[key] = value;

			TValue result;
			if (previous != null)
			{
				result = (TValue) previous;
			}
			else
			{
				TValue empty = default(TValue);
				result = empty;
			}
			return result;
		}

		/// <summary>
		/// Removes the key and returns its old value, or default when it was absent.
		/// </summary>
		public TValue m(TKey key)
		{
			object previous = base[key];
			this.synchronizedView.Remove(key);

			TValue result;
			if (previous != null)
			{
				result = (TValue) previous;
			}
			else
			{
				TValue empty = default(TValue);
				result = empty;
			}
			return result;
		}

		public int b()
		{
			int result = base.Count;
			return result;
		}

		public System.Collections.ICollection E()
		{
			System.Collections.ICollection result = base.Keys;
			return result;
		}

		/// <summary>
		/// Iterates a copy of the keys, so later changes to the table do not affect the iteration.
		/// </summary>
		public lXQ n()
		{
			lXQ iterator = new lXd(new System.Collections.ArrayList(base.Keys));
			lXQ result = iterator;
			return result;
		}

		/// <summary>
		/// Copies the keys into a new list; the cast throws if a stored key is not a TKey.
		/// </summary>
		public System.Collections.Generic.ICollection<TKey> v()
		{
			System.Collections.Generic.List<TKey> keys = new System.Collections.Generic.List<TKey>();
			System.Collections.IEnumerator enumerator = base.Keys.GetEnumerator();
			try {
				while (enumerator.MoveNext())
				{
					object key = enumerator.Current;
					keys.Add((TKey) key);
				}
			} finally { System.IDisposable disposable = enumerator as System.IDisposable; if (disposable != null) { disposable.Dispose(); } }

			System.Collections.Generic.ICollection<TKey> result;
			result = keys;
			return result;
		}

		public System.Collections.Generic.ICollection<TValue> X()
		{
			System.Collections.Generic.List<TValue> values = new System.Collections.Generic.List<TValue>();
			System.Collections.IEnumerator enumerator = base.Values.GetEnumerator();
			try {
				while (enumerator.MoveNext())
				{
					object value = enumerator.Current;
					values.Add((TValue) value);
				}
			} finally { System.IDisposable disposable = enumerator as System.IDisposable; if (disposable != null) { disposable.Dispose(); } }

			System.Collections.Generic.ICollection<TValue> result;
			result = values;
			return result;
		}

		/// <summary>
		/// Builds a fresh table with its own synchronized view and adds every entry; keys and
		/// values are shared, not copied.
		/// </summary>
		public override object Clone()
		{
			Xjj<TKey, TValue> copy = new Xjj<TKey, TValue>();
			System.Collections.IDictionaryEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext())
			{
				copy.Add(enumerator.Key, enumerator.Value);
			}

			object result;
			result = copy;
			return result;
		}
	}

	internal class Xjo : Xjj<String, XjM>
	{
		/// <summary>
		/// The key is the qualifier, "-&gt;" and the alias, lower-cased so that lookups ignore
		/// case; a null part becomes empty text, e.g. a null qualifier and alias Price give
		/// "-&gt;price".
		/// </summary>
		private static String KeyOf(XMi expression)
		{
			String key = (expression.wY() + "->") + expression.wN();
			String result = key.ToLower();
			return result;
		}

		/// <summary>
		/// A null expression gives null; otherwise the column stored under the same key, or null.
		/// </summary>
		public XjM U(XMi expression)
		{
			XjM result;
			if (expression == null)
			{
				result = null;
			}
			else
			{
				String key = KeyOf(expression);
				result = s(key);
			}
			return result;
		}

		/// <summary>
		/// Ignores null and replaces any column already stored under the same key.
		/// </summary>
		public void F(XjM column)
		{
			if (column == null)
			{
				return;
			}

			String key = KeyOf(column);
			C(key, column);
		}
	}
}
