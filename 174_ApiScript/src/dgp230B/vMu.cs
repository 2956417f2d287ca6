/*
 * Builds an aggregate command from a grouped select. WritePipeline emits $match on e, $group,
 * $match on W, $sort, $project, $skip and $limit, each only when its source is present. Every dqz
 * output column is computed in $group as an accumulator named g plus its index. $project, the sort
 * keys and the post-group match refer back to those names. The matchStage field passes the current
 * pipeline position to the overridden xZ, so only conditions written after grouping are renamed.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMu : vMy
	{
		/// <summary>
		/// Set to 2 while the $match on e is written and to 1 for the $match on W, so xZ can tell
		/// which match it serves. It starts at 0.
		/// </summary>
		private int matchStage;

		/// <summary>
		/// Matches columns whose U() Ga.uQ equates to _id; WriteProjectStage uses it to see whether
		/// _id was selected.
		/// </summary>
		private readonly NameFilter<PTG> idColumnFilter = new NameFilter<PTG>("_id");

		public vMu(MH connection, vTL statement, vkk options) : base(connection, statement, options)
		{
		}

		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(this);
			writer.L();
			WriteAggregateCommand(writer);
			if (!Ga.UG(S.K))
			{
				vMW.k(writer, S.K, S.C);
			}
			U(writer);
			writer.S();
			return writer.J();
		}

		protected internal override void xZ(vsH writer, PTL condition)
		{
			PTX left = condition.G();
			// Except in the $match on e, a condition on a column that vRs.S finds among dqz's
			// outputs is redirected to that column's g<index> accumulator, because $group stores
			// the value under that name.
			if (left is PTG && matchStage != 2)
			{
				PTG groupColumn = vRs.S(dqz, (PTG)left);
				if (groupColumn != null)
				{
					int index = dqz.IndexOf(groupColumn);
					PTG alias = new PLX("g" + index);
					PTu info;
					if (groupColumn.W() != null)
					{
						info = groupColumn.W();
					}
					else
					{
						// Without stored info, the alias gets a jWj built from the column name and
						// the su() type of the condition's right side.
						jWj columnInfo = new jWj(groupColumn.U(), condition.m().su().U(), 2000);
						info = new PTu(columnInfo);
					}
					alias.G(info);
					base.xZ(writer, new PTL(alias, condition.a(), condition.m()));
					return;
				}
			}
			base.xZ(writer, condition);
		}

		protected internal override void TN(vsH writer, PTk<PcX> orderBy)
		{
			PTb<PcX> items = orderBy.o();
			try
			{
				while (items.MoveNext())
				{
					PcX item = items.Current;
					PTG groupColumn = vRs.S(dqz, (PTG)item.y());
					string field = item.a();
					// Sort keys on output columns use the same g<index> name that $group produces;
					// any other key keeps item.a().
					if (groupColumn != null)
					{
						field = "g" + dqz.IndexOf(groupColumn);
					}
					writer.c(field, 16);
					if (item.q() == PHc.Ascending)
					{
						writer.W("1");
					}
					else
					{
						writer.W("-1");
					}
					writer.v();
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

		private void WriteAggregateCommand(vsH writer)
		{
			writer.c("aggregate", 2);
			writer.W(dqy.D());
			writer.v();
			writer.c("pipeline", 4);
			this.WritePipeline(writer);
			writer.v();
			if (S.k.m(vTZ.c) >= 0)
			{
				writer.c("cursor", 3);
				writer.v();
			}
			m(writer);
		}

		private void WritePipeline(vsH writer)
		{
			// Stage keys count up from 0 in write order. For example, with e, T and F set, O
			// false, W null, two dqz columns, dra of -1 and vMW's T of 10, the keys are 0 $match,
			// 1 $group, 2 $sort, 3 $project, 4 $limit.
			int stage = -1;
			if (this.e != null)
			{
				matchStage = 2;
				stage++;
				writer.c(stage.ToString(), 3);
				WriteMatchStage(writer, this.e);
				writer.v();
			}
			// When O holds, every dqz column is a grouping key, followed by any T items. Otherwise
			// T alone, if present, drives the group.
			if (O)
			{
				stage++;
				PTk<PTX> groupBy = new PTk<PTX>();
				PTb<PTG> columns = dqz.o();
				try
				{
					while (columns.MoveNext())
					{
						PTG column = columns.Current;
						groupBy.Add(column);
					}
				}
				finally
				{
					if (columns != null)
					{
						((System.IDisposable)columns).Dispose();
					}
				}
				if (T != null)
				{
					PTb<PTX> groupItems = T.o();
					try
					{
						while (groupItems.MoveNext())
						{
							PTX groupItem = groupItems.Current;
							groupBy.Add(groupItem);
						}
					}
					finally
					{
						if (groupItems != null)
						{
							((System.IDisposable)groupItems).Dispose();
						}
					}
				}
				writer.c(stage.ToString(), 3);
				WriteGroupStage(writer, groupBy);
				writer.v();
			}
			else if (T != null)
			{
				stage++;
				writer.c(stage.ToString(), 3);
				WriteGroupStage(writer, T);
				writer.v();
			}
			if (W != null)
			{
				matchStage = 1;
				stage++;
				writer.c(stage.ToString(), 3);
				WriteMatchStage(writer, W);
				writer.v();
			}
			if (this.F != null && this.F.m() > 0)
			{
				stage++;
				writer.c(stage.ToString(), 3);
				WriteSortStage(writer, this.F);
				writer.v();
			}
			if (dqz != null && dqz.m() > 0)
			{
				stage++;
				writer.c(stage.ToString(), 3);
				WriteProjectStage(writer, dqz);
				writer.v();
			}
			if (dra != -1)
			{
				stage++;
				writer.c(stage.ToString(), 3);
				WriteSkipStage(writer, dra);
				writer.v();
			}
			// The cast reaches vMW's T, which vMy's field of the same name hides; -1 skips this
			// stage.
			if (((vMW)this).T != -1)
			{
				stage++;
				writer.c(stage.ToString(), 3);
				this.WriteLimitStage(writer, ((vMW)this).T);
				writer.v();
			}
		}

		private void WriteMatchStage(vsH writer, PTX filter)
		{
			writer.c("$match", 3);
			base.f(writer, filter);
			writer.v();
		}

		private void WriteProjectStage(vsH writer, PTk<PTG> columns)
		{
			writer.c("$project", 3);
			PTk<PTG> idColumns = new PTk<PTG>();
			// idColumns receives what PNy.b selects with the _id filter. When it is empty, _id is
			// written through vRs.U with null.
			PNy.b<PTG>(columns, idColumns, idColumnFilter);
			if (idColumns.m() == 0)
			{
				vRs.U(writer, "_id", null);
			}
			for (int index = 0; index < columns.m(); index++)
			{
				PTG column = columns.f(index);
				if (column is PLb)
				{
					PLb function = (PLb)column;
					PTX argument = function.y().f(0);
					if (Ga.uQ("count_distinct", function.U()))
					{
						vRs.R(writer, column.X(), "$g" + index);
						continue;
					}
					// A count over a PNs, or over a column that also appears among T's PLX items,
					// falls through to the plain alias mapping below; other counts go through
					// vRs.f.
					if (Ga.uQ("count", function.U()) && !(argument is PNs))
					{
						bool grouped = false;
						string argumentName = ((PTG)argument).U();
						PTb<PTX> groupItems = T != null ? T.o() : null;
						try
						{
							while (groupItems != null && groupItems.MoveNext())
							{
								PTX groupItem = groupItems.Current;
								if (groupItem is PLX && Ga.uQ(((PLX)groupItem).U(), argumentName))
								{
									grouped = true;
									break;
								}
							}
						}
						finally
						{
							if (groupItems != null)
							{
								((System.IDisposable)groupItems).Dispose();
							}
						}
						if (!grouped)
						{
							vRs.f(writer, false, column.X(), "$g" + index);
							continue;
						}
					}
				}
				if (column.sj())
				{
					vRs.U(writer, column.X(), "$g" + index);
				}
				else
				{
					vNy path = vNy.X(new string[] { column.X() }, new string[] { column.U() }, ",", S.N[0]);
					vRs.U(writer, vNy.TM(path, "_"), "$g" + index);
				}
			}
			writer.v();
		}

		private void WriteGroupStage(vsH writer, PTk<PTX> groupBy)
		{
			writer.c("$group", 3);
			// With no grouping keys, _id is opened with 10 and closed at once instead of holding a
			// sub-document.
			if (groupBy.m() == 0)
			{
				writer.c("_id", 10);
				writer.v();
			}
			else
			{
				writer.c("_id", 3);
				jsG<string, vNy> written = new jsG<string, vNy>();
				for (int index = 0; index < groupBy.m(); index++)
				{
					PTX item = groupBy.f(index);
					if (!(item is PLX))
					{
						continue;
					}
					PLX field = (PLX)item;
					PTG column = vRs.S(dqz, field);
					if (column == null)
					{
						column = field;
					}
					vNy path = vNy.X(new string[] { column.U() }, new string[] { column.U() }, ",", S.N[0]);
					string key;
					if (column.sj())
					{
						key = column.X();
						if (key.IndexOf(".") > -1)
						{
							vNy aliasPath = vNy.X(new string[] { column.X() }, new string[] { column.X() }, ",", S.N[0]);
							key = vNy.TM(aliasPath, "_");
						}
					}
					else
					{
						key = vNy.TM(path, "_");
					}
					// Items that resolve to the same key are written once; written records every
					// key already emitted.
					if (written.ContainsKey(key))
					{
						continue;
					}
					written.J(key, path);
					writer.c(key, 2);
					writer.W("$" + vNy.TM(path, "."));
					writer.v();
				}
				writer.v();
			}
			// Each dqz column i gets one accumulator field g<i>. Functions apply vRs.n of their
			// name to the argument field, and any other column takes $first of its path.
			for (int index = 0; index < dqz.m(); index++)
			{
				PTG column = dqz.f(index);
				string alias = "g" + index;
				string accumulator;
				string source;
				if (column is PLb)
				{
					PLb function = (PLb)column;
					accumulator = vRs.n(function.U());
					PTX argument = function.y().f(0);
					// A function whose first argument is not a PTG gets no g field.
					if (!(argument is PTG))
					{
						continue;
					}
					source = "$" + ((PTG)argument).U();
					// count becomes $sum of 1 when its argument is a PNs or a column that is also
					// a T item; otherwise it uses the vRs.n accumulator.
					if (Ga.uQ("count", function.U()))
					{
						if (argument is PNs)
						{
							vRs.S(writer, alias, "$sum", 16, "1");
							continue;
						}
						bool grouped = false;
						string argumentName = ((PTG)argument).U();
						PTb<PTX> groupItems = T != null ? T.o() : null;
						try
						{
							while (groupItems != null && groupItems.MoveNext())
							{
								PTX groupItem = groupItems.Current;
								if (groupItem is PLX && Ga.uQ(((PLX)groupItem).U(), argumentName))
								{
									grouped = true;
									break;
								}
							}
						}
						finally
						{
							if (groupItems != null)
							{
								((System.IDisposable)groupItems).Dispose();
							}
						}
						if (grouped)
						{
							vRs.S(writer, alias, "$sum", 16, "1");
							continue;
						}
					}
					vRs.S(writer, alias, accumulator, source);
				}
				else
				{
					accumulator = "$first";
					vNy path = vNy.X(new string[] { column.U() }, new string[] { column.U() }, ",", S.N[0]);
					source = "$" + vNy.TM(path, ".");
					vRs.S(writer, alias, accumulator, source);
				}
			}
			writer.v();
		}

		private void WriteSortStage(vsH writer, PTk<PcX> orderBy)
		{
			writer.c("$sort", 3);
			this.TN(writer, orderBy);
			writer.v();
		}

		private void WriteSkipStage(vsH writer, int count)
		{
			writer.c("$skip", 16);
			writer.W(count.ToString());
			writer.v();
		}

		private void WriteLimitStage(vsH writer, int count)
		{
			writer.c("$limit", 16);
			writer.W(count.ToString());
			writer.v();
		}

		protected internal override byte[] Yw()
		{
			return vMW.a;
		}

		internal sealed class NameFilter<TColumn> : PvL<TColumn> where TColumn : PTG
		{
			private readonly string name;

			public NameFilter(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// Returns 0 for a name match and -1 for null or any other name.
			/// </summary>
			public int MZ(TColumn column)
			{
				if (column == null)
				{
					return -1;
				}
				if (Ga.uQ(name, column.U()))
				{
					return 0;
				}
				return -1;
			}
		}
	}
}
