/*
 * Turns a row-source description into select statement text and writes it to this.X. CsR.tA maps
 * each column of this.m.QA() onto a list of target columns and records every mapping in g. Columns
 * whose catalog entry answers KC() true get their own target, while all other columns share one
 * target named by table.q(). When this.m.Qf() is set, a Csw visitor walks it and gathers the
 * literals compared against KC() columns into a combined condition, which becomes the select's
 * filter.
 */
using System;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Xml.Serialization;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal sealed class CsR : Cse
{
	
	private readonly CqJ table;
	private readonly mV catalog;

	public CsR(mV catalog, CqJ table)
	{
		this.table = table;
		this.catalog = catalog;
	}
	
	public override void tA()
	{
		Kzs select = new Kzs(null);
		string source = table.te();
		select.Kx(GlK.d(null, ((Cqe) table).O(), source).j());
		KyG writer = COK.C(dgn.P, dgn.deu);
		Kyb<Ksz> targetColumns = new Kyb<Ksz>();
		// Column metadata is read once per call and shared by the lookup below and by the Csw
		// visitor, so both match against the same entries.
		GGw[] columnInfos = catalog.pe(null, ((Cqe) table).O(), table.R());
		ya columnLookup = new ya(columnInfos);
		Kyb<Ksz> sourceColumns = this.m.QA();
		// Stays -1 until the first column without KC() is met. From then on it holds the position
		// of the single shared target, and every later such column reuses it.
		int collectionIndex = -1;
		g = new Csa(sourceColumns.n());
		int index = 0;
		while (index < sourceColumns.n())
		{
			Ksz column = sourceColumns.M(index);
			Ksz target = null;
			GGw info;
			// _index gets no target of its own; g.P records it against Csa.m and 9 instead of a
			// position in targetColumns.
			if ("_index".Equals(column.M()))
			{
				g.P(index, Csa.m, 9);
			}
			else
			{
				info = columnLookup.q(column.M());
				if (info.KC())
				{
					target = new KuJ(info.KQ(COz.A));
					// The position is taken before Add, so it equals the index this target
					// receives: with sources [id, a] where id answers KC(), id maps to 0.
					g.P(index, targetColumns.n(), int.Parse(info.KQ(COz.U)));
					targetColumns.Add(target);
				}
				else if (collectionIndex != -1)
				{
					// Which g call records the column depends on table.E(); for values outside 1
					// to 4, nothing is recorded for it.
					if ((int) table.E() == 2)
					{
						g.R(index, collectionIndex, null, int.Parse(info.KQ(COz.U)));
					}
					else if ((int) table.E() == 1)
					{
						g.R(index, collectionIndex, column.M(), int.Parse(info.KQ(COz.U)));
					}
					else if ((int) table.E() == 3)
					{
						// With E() equal to 3, only columns named key or value are recorded; any
						// other name is skipped.
						if ("key".Equals(column.M()))
						{
							g.k(index, collectionIndex, int.Parse(info.KQ(COz.U)));
						}
						else if ("value".Equals(column.M()))
						{
							g.M(index, collectionIndex, int.Parse(info.KQ(COz.U)));
						}
					}
					else if ((int) table.E() == 4)
					{
						g.O(index, collectionIndex, column.M(), int.Parse(info.KQ(COz.U)));
					}
				}
				else
				{
					target = new KuJ(table.q());
					// The shared target is added and passed to g.C only here, so it appears once.
					// Sources [id, a, b] with only id answering KC() give targets [id, table.q()]
					// and collectionIndex 1.
					collectionIndex = targetColumns.n();
					g.C(collectionIndex);
					if ((int) table.E() == 2)
					{
						g.R(index, collectionIndex, null, int.Parse(info.KQ(COz.U)));
					}
					else if ((int) table.E() == 1)
					{
						g.R(index, collectionIndex, column.M(), int.Parse(info.KQ(COz.U)));
					}
					else if ((int) table.E() == 3)
					{
						if ("key".Equals(column.M()))
						{
							g.k(index, collectionIndex, int.Parse(info.KQ(COz.U)));
						}
						else if ("value".Equals(column.M()))
						{
							g.M(index, collectionIndex, int.Parse(info.KQ(COz.U)));
						}
					}
					else if ((int) table.E() == 4)
					{
						g.O(index, collectionIndex, column.M(), int.Parse(info.KQ(COz.U)));
					}
					
					targetColumns.Add(target);
				}
			}
			
			index++;
		}
		
		// Even when no column went to the shared target, it is still appended last and passed to
		// g.C, so the table.q() target is always present.
		if (collectionIndex == -1)
		{
			targetColumns.Add(new KuJ(table.q()));
			g.C(targetColumns.n() - 1);
		}
		
		select.mc(targetColumns);
		if (this.m.Qf() != null)
		{
			// The visitor returns null when it collected nothing, and mJ then receives null.
			Csw visitor = new Csw(columnInfos);
			this.m.Qf().mt(visitor);
			select.mJ(visitor.j());
		}
		
		// X.O(0) runs before the generated text is written through iN.
		this.X.O(0);
		this.X.iN(writer.LX(select));
	}
	
}

/// <summary>
/// Only the Kyt overload does any work; the other overloads ignore their nodes.
/// </summary>
internal sealed class Csw : KNN
{
	
	private readonly GGw[] columns;
	/// <summary>
	/// Maps a target column name to every literal collected for it, in the order the comparisons
	/// were visited.
	/// </summary>
	private readonly Gtt<string, KJV<Gld>> valuesByColumn = new Gtt<string, KJV<Gld>>();

	public Csw(GGw[] columns)
	{
		this.columns = columns;
	}
	
	public void mw(GlK node)
	{
	}
	
	public void mw(Ksq node)
	{
	}
	
	public void mw(Ksz node)
	{
	}
	
	public void mw(Kyt node)
	{
		if (node is KyO)
		{
			KyO comparison = (KyO) node;
			// Only comparisons whose u() is 1 and whose V() answers QQ() are used. The left side
			// j() is cast to KuJ, so any other node type there raises InvalidCastException.
			if ((int) comparison.u() == 1 && comparison.V().QQ())
			{
				GlP literal = (GlP) comparison.V();
				KuJ column = (KuJ) comparison.j();
				GGw[] infos = columns;
				// Every matching catalog entry is visited, so one comparison can add its value
				// under several targets.
				for (int i = 0; i < infos.Length; i++)
				{
					GGw info = infos[i];
					if (info.KC() && HG.FG(info.C(), column.M()))
					{
						string target = info.KQ(COz.A);
						if (target == null)
						{
							continue;
						}
						
						int typeCode = int.Parse(info.KQ(COz.U));
						Gld value = literal.QH();
						// For type codes 12 and 15, a literal whose b() is not kind 4 is rebuilt
						// as kind 4 from a("") of its value.
						if ((typeCode == 12 || typeCode == 15) && value.b() != (GlN) 4)
						{
							value = new Gld((GlN) 4, literal.QH().a(""));
						}
						
						if (valuesByColumn.ContainsKey(target))
						{
							valuesByColumn.F(target).Add(value);
						}
						else
						{
							KJV<Gld> values = new KJV<Gld>();
							values.Add(value);
							valuesByColumn.n(target, values);
						}
					}
				}
			}
		}
	}
	
	public void mw(Kym node)
	{
	}
	
	/// <summary>
	/// Returns null when nothing was collected. Otherwise it builds one clause per target, with
	/// operator 12 and all that target's values, and joins the clauses left to right with 1:
	/// targets x and y give Kyi(clause x, 1, clause y).
	/// </summary>
	public Kyt j()
	{
		CbC keys;
		if (valuesByColumn.d() == 0)
		{
			return null;
		}
		else
		{
			keys = valuesByColumn.L();
			Kyt condition = null;
			while (keys.Nx())
			{
				string name = (string) keys.yZ();
				Kyt clause = new KyO(new KuJ(name), (Kqu) 12, BuildValueList(valuesByColumn.F(name)));
				if (condition == null)
				{
					condition = clause;
				}
				else
				{
					condition = new Kyi(condition, (Kuq) 1, clause);
				}
				
			}
			
			return condition;
		}
	}
	
	private static Kua BuildValueList(KJV<Gld> values)
	{
		// Wraps each collected value in a GlP, keeping the collection order.
		Ksu[] items = new Ksu[values.mB()];
		int i = 0;
		while (i < items.Length)
		{
			items[i] = new GlP(values.fQ(i));
			i++;
		}
		
		return new Kua(items);
	}
	
}
}
