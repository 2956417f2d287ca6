/*
 * Wraps a generic list so that every list operation is passed on to an inner List, and adds
 * several query-layer helpers that work with it. A lock-guarded keyed store closes each of its
 * entries before it empties itself. A table collection finds tables by catalog, schema and name,
 * and maps metadata column names onto table properties. A statement handler sends each query down
 * one of several paths: the base handler, a procedure call built from ExecSp arguments, or a
 * planner. The procedure executor needs its query and parameters set before AW runs, and AW parses
 * the arguments before building either a schema result or a CALL statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace dgp220H{

/// <summary>
/// Every member forwards to items, so the wrapper adds no checks of its own and List semantics for
/// bounds and exceptions apply.
/// </summary>
public class Xma<TItem>: IList<TItem>, ICollection<TItem>, IEnumerable<TItem>, IList, ICollection, IEnumerable, ICloneable { 
	private List<TItem> items;
	public Xma()
	{
		items = new List<TItem>();
	}
	public Xma(int capacity)
	{
		items = new List<TItem>(capacity);
	}
	public Xma(IEnumerable<TItem> source)
	{
		items = new List<TItem>(source);
	} 
	/// <summary>
	/// A null list gives null; otherwise the wrapper takes the same list object through T, so later
	/// changes through either reference show in both.
	/// </summary>
	public static implicit operator Xma<TItem>(List<TItem> list)
	{
		if (list == null)
		{
			return null;
		}
		Xma<TItem> result = new Xma<TItem>();
		result.T(list);
		return result;
	}
	/// <summary>
	/// Returns the inner list itself, not a copy.
	/// </summary>
	public static implicit operator List<TItem>(Xma<TItem> list)
	{
		return list.S();
	}
	/// <summary>
	/// List rejects a capacity below the current Count with ArgumentOutOfRangeException.
	/// </summary>
	public void Y(int capacity)
	{
		items.Capacity = capacity;
	}
	public virtual void Add(TItem item)
	{
		items.Add(item);
	}
	public void v(int index, TItem item)
	{
		items.Insert(index, item);
	}
	public void K(ICollection<TItem> range)
	{
		items.AddRange((IEnumerable<TItem>)range);
	}
	public virtual void Clear()
	{
		items.Clear();
	}
	public TItem this[int index]
	{
		get
		{ 
			return items[index];
		}
		set
		{ 
			items[index] = value;
		}
	}
	public TItem Ay(int index)
	{
		return this[index];
	}
	public void S(int index, TItem item)
	{
		this[index] = item;
	}
	IEnumerator IEnumerable.GetEnumerator()
	{
		IEnumerator enumerator = n();
		return enumerator;
	}
	IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
	{
		IEnumerator<TItem> enumerator = n();
		return enumerator;
	}
	/// <summary>
	/// Both GetEnumerator implementations return this aPO built over the wrapper.
	/// </summary>
	public aPO<TItem> n()
	{
		return new aPO<TItem>(this);
	}
	public void T(List<TItem> list)
	{
		items = list;
	}
	public List<TItem> S()
	{
		return items;
	}
	public int bc()
	{
		return items.Count;
	}
	public TItem[] h()
	{
		return n(typeof (TItem));
	}
	/// <summary>
	/// Copies items by index into an array of exactly Count elements; an empty wrapper yields an
	/// empty array.
	/// </summary>
	public TItem[] n(Type type)
	{
		TItem[] result = new TItem[this.bc()];
		for (int i = 0; i < this.bc(); i++)
		{
			result[i] = Ay(i);
		}
		return result;
	}
	public bool Contains(TItem item)
	{
		return items.Contains(item);
	}
	public int IndexOf(TItem item)
	{
		return items.IndexOf(item);
	}
	public int Count
	{
		get
		{ 
			return this.bc();
		}
	}
	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}
	public void CopyTo(TItem[] array, int arrayIndex)
	{
		items.CopyTo(array, arrayIndex);
	}
	bool IList.IsReadOnly
	{
		get
		{ 
			return ((IList)items).IsReadOnly;
		}
	}
	bool IList.IsFixedSize
	{
		get
		{ 
			return ((IList)items).IsFixedSize;
		}
	}
	object IList.this[int index]
	{
		get
		{ 
			return ((IList)items)[index];
		}
		set
		{ 
			((IList)items)[index] = value;
		}
	}
	void IList.Remove(object item)
	{
		((IList)items).Remove(item);
	}
	void IList.Insert(int index, object item)
	{
		((IList)items).Insert(index, item);
	}
	int IList.IndexOf(object item)
	{
		return ((IList)items).IndexOf(item);
	}
	bool IList.Contains(object item)
	{
		return ((IList)items).Contains(item);
	}
	int IList.Add(object item)
	{
		return ((IList)items).Add(item);
	}
	void ICollection.CopyTo(Array array, int index)
	{
		((ICollection)items).CopyTo(array, index);
	}
	bool ICollection.IsSynchronized
	{
		get
		{ 
			return ((ICollection)items).IsSynchronized;
		}
	}
	object ICollection.SyncRoot
	{
		get
		{ 
			return ((ICollection)items).SyncRoot;
		}
	}
	bool ICollection<TItem>.IsReadOnly
	{
		get
		{ 
			return ((ICollection<TItem>)items).IsReadOnly;
		}
	}
	public void Insert(int index, TItem item)
	{
		items.Insert(index, item);
	}
	public bool Remove(TItem item)
	{
		return items.Remove(item);
	}
	public void v(int index)
	{
		items.RemoveAt(index);
	}
	public void U(Comparison<TItem> comparison)
	{
		items.Sort(comparison);
	}
	/// <summary>
	/// Gives a shallow copy, except that an item implementing ICloneable is replaced by its Clone()
	/// result; other items are shared with the original.
	/// </summary>
	public object Clone()
	{
		Xma<TItem> copy = new Xma<TItem>(this.bc());
		for (int i = 0; i < this.bc(); i++)
		{
			TItem item = Ay(i);
			ICloneable cloneable = item as ICloneable;
			if (cloneable != null)
			{
				copy.Add((TItem)cloneable.Clone());
			}
			else
			{
				copy.Add(item);
			}
		}
		return copy;
	}
}

internal sealed class XmT: vy {
	private ij listener;
	public XmT(ij listener)
	{
		this.listener = listener;
	}
	/// <summary>
	/// Sets bhh before visiting; if the expression is neither an Xgb nor has a non-null bl(),
	/// nothing is passed to su.
	/// </summary>
	public void C(XbD expression)
	{
		bhh = (XNi)2;
		Xgb reference = expression as Xgb;
		if (reference != null)
		{
			this.su<XgD>(reference.Y());
		}
		else if (expression.bl() != null)
		{
			this.su(expression.bl());
		}
	}
	/// <summary>
	/// Notifies the listener with a null first argument before the base class handles the table.
	/// </summary>
	protected override XgD su(XgD table)
	{
		listener.qH(null, table);
		return base.su(table);
	}
}

/// <summary>
/// Every read and write of entries happens under syncRoot, so callers on different threads see a
/// consistent map.
/// </summary>
internal class Xmj: XXD { 
	private avv<string, Dj> entries;
	private FD logger;
	private readonly object syncRoot = new object();
	public Xmj(FD logger)
	{
		entries = new avv<string, Dj>();
		this.logger = logger;
	}
	public void sH(string key, Dj entry)
	{
		lock (syncRoot)
		{
			entries.Y(key, entry);
		}
	}
	/// <summary>
	/// Returns null for an unknown key instead of throwing.
	/// </summary>
	public Dj NW(string key)
	{
		lock (syncRoot)
		{
			if (entries.ContainsKey((object)key))
			{
				return entries.v(key);
			}
			return null;
		}
	}
	public void Nc(string key)
	{
		lock (syncRoot)
		{
			entries.R(key);
		}
	}
	/// <summary>
	/// Calls MO on each entry; a failure is logged at level 4 when a logger exists and does not
	/// stop the remaining entries. The map is cleared afterwards in every case.
	/// </summary>
	public void gW()
	{
		lock (syncRoot)
		{
			aPh keys = entries.C();
			while (keys.Wr())
			{
				Dj entry = entries.v((string)keys.WH());
				try
				{
					entry.MO();
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.qF(4, "", aZX.D(ex));
					}
				}
			}
			entries.Clear();
		}
	}
}

internal class Xmw {
}

internal class Xmy: um<XcD> {
	public Xmy(XcD[] tables) : base(tables)
	{
	}
	public Xmy() : base(new XcD[0])
	{
	}
	public XcD T(int index)
	{
		return h(index);
	}
	public XcD C(string name)
	{
		return L(name);
	}
	public XcD[] B()
	{
		return bqo.h();
	}
	/// <summary>
	/// Builds a probe holding only catalog, schema and name and returns the first index where qt
	/// reports equality, or -1. An entry that throws is skipped, and a null candidate counts as a
	/// match because qt treats null as equal.
	/// </summary>
	public int U(string catalog, string schema, string table)
	{
		int count = base.B();
		XcD probe = new XcD(catalog, schema, table, null, null, null, false, null);
		for (int i = 0; i < count; i++)
		{
			try
			{
				XcD candidate = T(i);
				if (qt(probe, candidate) == 0)
				{
					return i;
				}
			}
			catch (Exception)
			{
			}
		}
		return -1;
	}
	public override string qV(int index, string column)
	{
		return h(index).gH(column);
	}
	public override string qV(string name, string column)
	{
		return L(name).gH(column);
	}
	public override string[] ql(int index, string column)
	{
		return h(index).kH();
	}
	public override string[] EJ(string name)
	{
		return L(name).kH();
	}
	/// <summary>
	/// Compares catalog (U), then schema (R), then table name (X), stopping at the first
	/// difference.
	/// </summary>
	public override int qt(XcD left, XcD right)
	{
		if (left == null || right == null)
		{
			return 0;
		}
		int result = R(left.U(), right.U());
		if (result != 0)
		{
			return result;
		}
		result = R(left.R(), right.R());
		if (result != 0)
		{
			return result;
		}
		return R(left.X(), right.X());
	}
	protected internal override string EW(XcD table)
	{
		return table.X();
	}
	/// <summary>
	/// Any column name not listed falls back to the table name.
	/// </summary>
	protected internal override string qd(XcD table, string column)
	{
		if (yh.oC("CatalogName", column))
		{
			return table.U();
		}
		if (yh.oC("SchemaName", column))
		{
			return table.R();
		}
		if (yh.oC("TableName", column))
		{
			return table.X();
		}
		if (yh.oC("InternalTableName", column))
		{
			return table.gH("InternalTableName");
		}
		if (yh.oC("TableType", column))
		{
			return table.f();
		}
		return table.X();
	}
	/// <summary>
	/// Restriction 1001 depends only on table.o(). For TableName, a match on a non-empty
	/// InternalTableName is accepted first; otherwise the normal test on the given column decides.
	/// </summary>
	protected internal override bool uF(XcD table, int restriction, string value, string column)
	{
		if (restriction == 1001)
		{
			return !table.o();
		}
		if (column != null && column.Equals("TableName"))
		{
			string internalName = table.gH("InternalTableName");
			if (internalName != null && internalName.Length > 0 && base.uF(table, restriction, value, "InternalTableName"))
			{
				return true;
			}
		}
		return base.uF(table, restriction, value, column);
	}
	protected internal override void Ex(int index)
	{
		throw new jq("SqlException", FF.w("Invalid table index [{0}].", new object[] { index }));
	}
	protected internal override void Ey(string name)
	{
		throw new jq("SqlException", FF.w("Invalid table name '{0}'", new object[] { name }));
	}
}

internal class Xmv: Xmr, Xew { 
	private ba source;
	public void NF(ba source)
	{
		this.source = source;
	}
	public ba AJ()
	{
		return source;
	}
	public virtual string[] bH()
	{
		return new string[] { "TABLE" };
	}
	public virtual string[] br()
	{
		return new string[] { "VIEW" };
	}
	public Xmv()
	{
	}
}

internal class Xmm : sX {
	public Xmm(ba source, rX options) : base(source, options)
	{
	}
	/// <summary>
	/// Only when the yh.@or check passes does routing happen. The function is read from the query's
	/// source, and is null when that source is missing. ExecSp goes to the procedure executor and
	/// NativeQuery to the base handler; everything else is planned through Xrl.
	/// </summary>
	public override vh H(bi statement, Xcv parameters, int mode)
	{
		if (!yh.@or(boa.si(""), false))
		{
			return base.H(statement, parameters, mode);
		}
		Xcg query = statement.EM();
		XgD function = null;
		if (query.h().B() != null)
		{
			function = query.h().B().bl();
		}
		if (function != null && function.og())
		{
			string functionName = function.Y();
			if (yh.oC(functionName, "ExecSp"))
			{
				XmN executor = new Xmb((gZ)(object)boa);
				executor.L(query);
				executor.Y(parameters);
				return executor.AW(mode);
			}
			if (yh.oC(functionName, "NativeQuery"))
			{
				return base.H(statement, parameters, mode);
			}
		}
		Xrl planner = new Xrl();
		planner.f((gZ)(object)boa);
		planner.Eg(query.h());
		planner.S(1);
		planner.Mi();
		return planner.Mr();
	}
}

/// <summary>
/// L and Y must be called before AW, because AW reads U and f.
/// </summary>
internal abstract class XmN {
	protected internal gZ E;
	protected internal Xcv f;
	protected internal Xcg U;
	public abstract vh AW(int mode);
	public XmN(gZ context)
	{
		E = context;
	}
	public void Y(Xcv parameters)
	{
		f = parameters;
	}
	public void L(Xcg query)
	{
		U = query;
	}
}

internal sealed class Xmb: XmN {
	private XgD procedure;
	private string procedureName;
	private Xqe<XqT> arguments;
	public Xmb(gZ context) : base(context)
	{
	}
	/// <summary>
	/// ParseArguments must run first, because both branches read procedure and arguments. Mode 2
	/// returns column metadata without executing anything. Otherwise f is replaced by parameters
	/// built from the ExecSp arguments, so any value passed earlier through Y is discarded.
	/// </summary>
	public override vh AW(int mode)
	{
		ParseArguments();
		if (mode == 2)
		{
			return BuildSchemaResult();
		}
		XgT call = BuildCallStatement();
		Xcg query = new Xcg(call, U.G(), U.T(), U.I());
		f = this.BuildParameters();
		Xvc executor = new Xvc();
		executor.f(E);
		executor.Eg(query.h());
		executor.S(1);
		executor.Mi();
		return executor.EA(f);
	}
	/// <summary>
	/// The first argument's value is taken as the procedure name; it is rejected when yh.bD(name)
	/// is true, and the name is then resolved into a new XgD.
	/// </summary>
	public static XgD G(XqT argument)
	{
		XsT value = argument.kE();
		string name = value.v(null);
		if (yh.bD(name))
		{
			throw FF.G("ExecSP", "The first parameter of TabelValueFunction ExecSP should be the procedure name.", new object[0]);
		}
		XgD resolved = XiN.R(new XgF(name));
		return new XgD(resolved.o(), resolved.L(), resolved.Y());
	}
	private vh BuildSchemaResult()
	{
		Xgv source = U.h().B();
		Xqe<Xqj> selection = source.bd();
		OO columns = BuildColumns(selection);
		return new Xrq(E, null).T(columns, null, procedure);
	}
	/// <summary>
	/// An Xsy item expands to every procedure column whose G() is 6, numbered 0 upward among those
	/// columns only. A named item instead keeps its index in the full column list. For column kinds
	/// [1,6,6], Xsy gives positions 0 and 1, while naming the third column gives 2.
	/// </summary>
	private OO BuildColumns(Xqe<Xqj> selection)
	{
		XvF info = E.f(procedure.o(), procedure.L(), procedure.Y());
		OO columns = new OO();
		Xqa<Xqj> enumerator = selection.R();
		try
		{
			while (enumerator.MoveNext())
			{
				Xqj item = enumerator.Current;
				if (item is Xsy)
				{
					int position = 0;
					foreach (Xch column in info.L())
					{
						if (column.G() == 6)
						{
							columns.n(new Xca(position++, column.w(), column.R(), column.C(), column.C(), column.D(), column.D(), column.p(), 0, column.S(), column.Hk(), column.HH(), false, false, false, true, true, false, false, null, null, null));
						}
					}
				}
				else
				{
					string name = item.B();
					string alias = item.B();
					bool found = false;
					for (int i = 0; i < info.B(); i++)
					{
						Xch column = info.h(i);
						if (column.G() == 6 && yh.oC(column.D(), name))
						{
							columns.n(new Xca(i, column.w(), column.R(), column.C(), column.C(), name, alias, column.p(), 0, column.S(), column.Hk(), column.HH(), false, false, false, true, true, false, false, null, null, null));
							found = true;
							break;
						}
					}
					if (!found)
					{
						throw FF.G("", "The column [{0}] does not exist.", new object[] { name });
					}
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		return columns;
	}
	/// <summary>
	/// Argument 0 is the procedure name, and the rest become call parameters.
	/// </summary>
	private void ParseArguments()
	{
		XgD function = U.h().B().bl();
		Xqe<XqT> values = function.w().f();
		if (values.X() < 1)
		{
			throw FF.G("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
		}
		string name = values.K(0).kE().v(null);
		if (yh.bD(name))
		{
			throw FF.G("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.", new object[0]);
		}
		procedure = G(values.K(0));
		procedureName = procedure.B();
		arguments = values;
	}
	/// <summary>
	/// One placeholder per argument after the name: with three arguments the text is "CALL name (?,
	/// ?)"; with only the name it is "CALL name ()".
	/// </summary>
	private XgT BuildCallStatement()
	{
		aKj sql = new aKj();
		sql.ys("CALL ");
		sql.ys(procedureName);
		sql.ys(" (");
		for (int i = 1; i < arguments.X(); i++)
		{
			if (i != 1)
			{
				sql.ys(", ");
			}
			sql.ys("?");
		}
		sql.ys(")");
		XgF text = new XgF(sql.ToString());
		return new XgT(sql.ToString(), (XbD)new XbK(text, E.e()), (Xsv)19);
	}
	/// <summary>
	/// The procedure may not receive more values than info.B() reports, and the message counts the
	/// name as well, hence info.B() + 1. Parameters are named by position ("1", "2", ...). A value
	/// whose j() equals (Xsw)1 is bound as null.
	/// </summary>
	private Xcv BuildParameters()
	{
		XvF info = GetProcedureInfo(procedure.o(), procedure.L(), procedure.Y());
		if (arguments.X() - 1 > info.B())
		{
			throw FF.G("TableValueFunction", "Invalid parameters. The table value function {'0'} should have no more than {1} parameters.", new object[] { procedure.Y(), info.B() + 1 });
		}
		Xcv parameters = new Xcv();
		for (int i = 1; i < arguments.X(); i++)
		{
			XsT value = arguments.K(i).kE();
			object data = value.j() == (Xsw)1 ? null : value.C();
			Xcr parameter = new Xcr(i.ToString(), data);
			parameter.o(E.qq((XFi)118, null));
			parameters.Add(parameter);
		}
		return parameters;
	}
	/// <summary>
	/// Any lookup failure is rethrown as jq, with the original exception kept as the inner
	/// exception.
	/// </summary>
	private XvF GetProcedureInfo(string catalog, string schema, string name)
	{
		try
		{
			return E.h(catalog, schema, name);
		}
		catch (Exception ex)
		{
			throw new jq("ExecSP", aZX.D(ex), ex);
		}
	}
}
}
