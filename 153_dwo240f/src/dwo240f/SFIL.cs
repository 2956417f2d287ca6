/*
 * Defines three system tables that build their rows on demand, plus a query inspector. Each table
 * class sets up its columns in Lg, with static indexes that match the column positions. Its JE
 * method reads filter values from the statement, collects data from the connection or from
 * resources, and wraps each row in a JAL, JWq, JJY and JWL chain that shares one column
 * description. gWT walks a parsed query once, in its constructor. It records every construct it
 * flags in X, keyed by DJO category, and raises its status to DJB.x.
 */
using System;
using System.Data;
using System.Data.Common;
using MelmeTro;

namespace dwo240f
{
	internal sealed class gWk : gVI
	{
		/// <summary>
		/// The indexes N through q are both positions in O and value slots written in JE, so they
		/// must stay 0 to 4 to match the five-element array.
		/// </summary>
		public static readonly int N = 0;

		public static readonly int o = 1;

		public static readonly int T = 2;

		public static readonly int k = 3;

		public static readonly int q = 4;

		public gWk() : base("sys_schema_files")
		{
		}

		public override void Lg()
		{
			// The array is filled before base.Lg runs, so base.Lg is called with all five columns
			// in place.
			this.O = new DDW[5];
			this.O[gWk.N] = this.G(gWk.N, "CatalogName", 255);
			this.O[gWk.o] = this.G(gWk.o, "SchemaName", 255);
			this.O[gWk.T] = this.G(gWk.T, "Name", 255);
			this.O[gWk.k] = this.G(gWk.k, "Type", 255);
			this.O[gWk.q] = this.G(gWk.q, "Location", 2000);
			base.Lg();
		}

		public override gEA<RSBItem> JE(MD d, gZf f, DJu g)
		{
			fk connection = (fk)((gVC)d).Af();
			// CatalogName, SchemaName and Name come from the statement f through e and narrow the
			// lookup done by connection.l.
			string catalog = this.e(f, "CatalogName", g);
			string schema = this.e(f, "SchemaName", g);
			string tableName = this.e(f, "Name", g);
			Yu options = new Yu();
			options.m = connection.JW(DDP.gAz, true);
			options.I = false;
			options.k = true;
			options.s = true;
			options.G = VLO.dsz.F(DDP.zV, true);
			DJf[] tables;
			try
			{
				tables = connection.l(catalog, schema, tableName, null, options);
			}
			catch (Exception ex)
			{
				// Any lookup failure is rethrown as RSBException, with the message taken from
				// LA.hx and the original exception kept as the inner one.
				throw new RSBException("", LA.hx(ex), ex);
			}
			bool flag = tables == null;
			gEA<RSBItem> result;
			// A null lookup result gives an empty row list rather than null.
			if (flag)
			{
				result = new gEA<RSBItem>();
			}
			else
			{
				gEA<RSBItem> rows = new gEA<RSBItem>();
				// The column list and its description are built once and shared by every row.
				DDW[] columns = this.U(this.O, null);
				JAC columnInfo = base.b(columns);
				for (int i = 0; i < tables.Length; i++)
				{
					DJf table = tables[i];
					string location = table.ML("Location");
					flag = LA.Gh(location);
					// When LA.Gh(location) is true the table gives no row, so the result can have
					// fewer rows than tables returned.
					if (!flag)
					{
						JAL values = new JAL(columns.Length);
						values.y(columns.Length);
						values.o(gWk.N, table.H());
						values.o(gWk.o, table.b());
						values.o(gWk.T, table.S());
						values.o(gWk.k, table.v());
						values.o(gWk.q, location);
						RSBItem row = new JWL(new JJY("", new JWq(false, columnInfo, values, null)), true);
						rows.Add(row);
					}
				}
				result = rows;
			}
			return result;
		}
	}
	internal sealed class gWP : gVI
	{
		public static readonly int J = 0;

		public static readonly int k = 1;

		/// <summary>
		/// Each entry of N is a hierarchy name; the same name is the Context value and, without its
		/// first character, the resource key.
		/// </summary>
		public static readonly string[] N = gg.U;

		public gWP() : base("sys_connection_hierarchy")
		{
		}

		public override void Lg()
		{
			this.O = new DDW[2];
			this.O[gWP.J] = this.G(gWP.J, "Context", 255);
			this.O[gWP.k] = this.G(gWP.k, "Definition", 20000);
			base.Lg();
		}

		public override gEA<RSBItem> JE(MD d, gZf f, DJu g)
		{
			string context = this.e(f, "Context", g);
			gEA<RSBItem> rows = new gEA<RSBItem>();
			DDW[] columns = this.U(this.O, null);
			JAC columnInfo = base.b(columns);
			for (int i = 0; i < gWP.N.Length; i++)
			{
				string name = gWP.N[i];
				// With no Context filter every name gives a row; otherwise only names for which
				// LA.NL(context, name) holds do. For example, three names and a null context give
				// three rows.
				bool flag = context != null && !LA.NL(context, name);
				if (!flag)
				{
					// For a name such as "_Ab" the resource key is "Ab"; an empty name would throw
					// here.
					string resourceName = name.Substring(1);
					string definition;
					try
					{
						definition = (string)LA.TV("HierarchyData", resourceName);
					}
					catch (Exception ex)
					{
						// A single unreadable resource aborts the whole call; no partial rows are
						// returned.
						throw hN.n("Core", "Error reading the resource file : '{0}'", ex, new object[]
						{
							resourceName
						});
					}
					JAL values = new JAL(columns.Length);
					values.y(columns.Length);
					values.o(gWP.J, name);
					values.o(gWP.k, definition);
					RSBItem row = new JWL(new JJY("", new JWq(false, columnInfo, values, null)), true);
					rows.Add(row);
				}
			}
			return rows;
		}
	}
	internal sealed class gWC : gVI
	{
		public gWC() : base("sys_lastresultinfo")
		{
		}

		/// <summary>
		/// No fixed columns are declared here; EW supplies the column set on each call.
		/// </summary>
		public override void Lg()
		{
		}

		public override DDW[] EW(MD d)
		{
			fk connection = (fk)((gVC)d).Af();
			// The connection's column list is converted with i() and returned as the table's
			// columns.
			gEA<DDW> columns = connection.Og().n();
			return columns.i();
		}

		public override gEA<RSBItem> JE(MD d, gZf f, DJu g)
		{
			fk connection = (fk)((gVC)d).Af();
			gJX lastResult = connection.WP();
			// A null from WP or from p() gives an empty list, so callers never get null.
			gEA<RSBItem> rows = lastResult == null ? null : lastResult.p();
			bool flag = rows == null;
			gEA<RSBItem> result;
			if (flag)
			{
				result = new gEA<RSBItem>();
			}
			else
			{
				result = rows;
			}
			return result;
		}
	}
	internal sealed class gWT : gDO
	{
		/// <summary>
		/// The status starts at DJB.X and changes only through UpdateStatus.
		/// </summary>
		private DJB status = DJB.X;

		/// <summary>
		/// Maps each DJO category to the items flagged under it. A key can exist with an empty list
		/// when only a null item was added.
		/// </summary>
		internal DPL<DJO, gEA<object>> X = new DPL<DJO, gEA<object>>();

		public gWT(DJC a)
		{
			// Inspection runs at construction, so qf and qX are final once the object exists.
			this.Inspect(a);
		}

		public DJB qf()
		{
			DJB status = this.status;
			return status;
		}

		public DJC qI()
		{
			// qI, qY and qh always return null.
			DJC result = null;
			return result;
		}

		public gEA<object> qY()
		{
			gEA<object> result = null;
			return result;
		}

		public DPL<object, object> qh()
		{
			DPL<object, object> result = null;
			return result;
		}

		public DPL<DJO, gEA<object>> qX()
		{
			DPL<DJO, gEA<object>> x = this.X;
			return x;
		}

		/// <summary>
		/// A null query, or a root without a statement, leaves the status at DJB.X and the map
		/// empty.
		/// </summary>
		private void Inspect(DJC query)
		{
			bool flag = query != null;
			if (flag)
			{
				gZr root = query.BM();
				bool flag2 = root.x() != null;
				if (flag2)
				{
					gZf statement = root.x();
					bool flag3 = statement is gZh;
					if (flag3)
					{
						gZh select = (gZh)statement;
						// In a gZh select, each projected item that is not simple is flagged under
						// DJO.Y.
						gXu<DsJ> enumerator = select.Q().Q();
						try
						{
							while (enumerator.MoveNext())
							{
								DsJ current = enumerator.Current;
								bool flag4 = !this.IsSimple(current);
								if (flag4)
								{
									this.UpdateStatus(DJB.x);
									this.AddEntry(current, DJO.Y);
								}
							}
						}
						finally
						{
							bool flag5 = enumerator != null;
							if (flag5)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					else
					{
						// For any other statement kind, only the single item from uM is checked.
						bool flag6 = !this.IsSimple(statement.uM());
						if (flag6)
						{
							this.UpdateStatus(DJB.x);
							this.AddEntry(statement.uM(), DJO.Y);
						}
					}
					gXL<ghC> gXL = statement.BV();
					gXu<ghC> enumerator2 = gXL.Q();
					try
					{
						// Every element of BV is flagged under DJO.D without further checks.
						while (enumerator2.MoveNext())
						{
							ghC current2 = enumerator2.Current;
							this.UpdateStatus(DJB.x);
							this.AddEntry(current2, DJO.D);
						}
					}
					finally
					{
						bool flag7 = enumerator2 != null;
						if (flag7)
						{
							((IDisposable)enumerator2).Dispose();
						}
					}
					bool flag8 = statement.uB() != null;
					if (flag8)
					{
						bool flag9 = !this.IsSupportedCondition(statement.uB());
						if (flag9)
						{
							this.UpdateStatus(DJB.x);
							// This adds only the DJO.h key; IsSupportedCondition may already have
							// stored the specific comparison under the same key.
							this.AddEntry(null, DJO.h);
						}
					}
					bool flag10 = statement.BW() != null;
					if (flag10)
					{
						gXu<gXs> enumerator3 = statement.BW().Q();
						try
						{
							while (enumerator3.MoveNext())
							{
								gXs current3 = enumerator3.Current;
								this.UpdateStatus(DJB.x);
								this.AddEntry(current3, DJO.n);
							}
						}
						finally
						{
							bool flag11 = enumerator3 != null;
							if (flag11)
							{
								((IDisposable)enumerator3).Dispose();
							}
						}
					}
					// A gZh whose H() is not null is flagged under DJO.L as a key alone.
					bool flag12 = statement is gZh && ((gZh)statement).H() != null;
					if (flag12)
					{
						this.UpdateStatus(DJB.x);
						this.AddEntry(null, DJO.L);
					}
					bool flag13 = statement.BD() != null;
					if (flag13)
					{
						gXu<gZu> enumerator4 = statement.BD().Q();
						try
						{
							while (enumerator4.MoveNext())
							{
								gZu current4 = enumerator4.Current;
								this.UpdateStatus(DJB.x);
								this.AddEntry(current4, DJO.s);
							}
						}
						finally
						{
							bool flag14 = enumerator4 != null;
							if (flag14)
							{
								((IDisposable)enumerator4).Dispose();
							}
						}
					}
					bool flag15 = statement.y() != null;
					if (flag15)
					{
						this.UpdateStatus(DJB.x);
						this.AddEntry(statement.y(), DJO.v);
					}
					bool flag16 = statement.K() != null;
					if (flag16)
					{
						this.UpdateStatus(DJB.x);
						this.AddEntry(statement.K(), DJO.Q);
					}
				}
			}
		}

		/// <summary>
		/// An item is simple only when both PP and PY return false.
		/// </summary>
		private bool IsSimple(DsJ a)
		{
			bool result;
			bool flag = a.PP();
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = a.PY();
				if (flag)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Binary nodes (gXf) recurse only into sides that are themselves gXT; other operands pass.
		/// A gXY with operator gYs.Y passes only when its operand is Dsk or ghE; otherwise it is
		/// recorded under DJO.h and fails. Other gXY operators pass only for gYs.x, gYs.x0 or the
		/// text "PREDICT TRUE". Any other node type passes.
		/// </summary>
		private bool IsSupportedCondition(gXT a)
		{
			bool result;
			bool flag = a is gXf;
			if (flag)
			{
				gXf binary = (gXf)a;
				gXs left = binary.a();
				bool flag2 = left is gXT;
				if (flag2)
				{
					flag2 = this.IsSupportedCondition((gXT)left);
					if (!flag2)
					{
						result = false;
						return result;
					}
				}
				gXs right = binary.l();
				flag2 = (right is gXT);
				if (flag2)
				{
					flag2 = this.IsSupportedCondition((gXT)right);
					if (!flag2)
					{
						result = false;
						return result;
					}
				}
			}
			else
			{
				flag = (a is gXY);
				if (flag)
				{
					gXY comparison = (gXY)a;
					flag = (gYs.Y == comparison.i());
					if (flag)
					{
						gXs operand = comparison.b();
						flag = (operand is Dsk || operand is ghE);
						if (flag)
						{
							result = true;
							return result;
						}
						this.AddEntry(comparison, DJO.h);
						result = false;
						return result;
					}
					else
					{
						flag = (gYs.x != comparison.i() && gYs.x0 != comparison.i() && !"PREDICT TRUE".Equals(comparison.m()));
						if (flag)
						{
							result = false;
							return result;
						}
					}
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// A request for DJB.X is ignored once the status is DJB.x. A request for DJB.Y is ignored
		/// while the status is DJB.x or DJB.X. Any other value overwrites the status. Every call in
		/// this class passes DJB.x.
		/// </summary>
		private void UpdateStatus(DJB a)
		{
			bool flag = a == DJB.X;
			if (flag)
			{
				flag = (this.status == DJB.x);
				if (flag)
				{
					return;
				}
			}
			else
			{
				flag = (a == DJB.Y);
				if (flag)
				{
					flag = (this.status == DJB.x || this.status == DJB.X);
					if (flag)
					{
						return;
					}
				}
			}
			this.status = a;
		}

		private void AddEntry(object item, DJO kind)
		{
			gEA<object> entries;
			// The list is created and stored through X.e on first use of a category; later calls
			// reuse it via X.S.
			bool flag = this.X.ContainsKey(kind);
			if (!flag)
			{
				entries = new gEA<object>();
				this.X.e(kind, entries);
			}
			else
			{
				entries = this.X.S(kind);
			}
			flag = item == null;
			// Null items only ensure the category key exists.
			if (!flag)
			{
				entries.Add(item);
			}
		}
	}
}
