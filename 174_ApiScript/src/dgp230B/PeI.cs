/*
 * Fills an in-memory table from a statement. MM normalizes the target name, rebinds a cloned query
 * to it, creates the table and prepares per-field Peb converters. Ms then dispatches on the
 * statement kind: inserting literal or parameter rows, inserting rows copied from a sub-query, or
 * handing the statement to the object from bni.Nl().p(). tempTable and converters are shared state
 * set by MM, so MM must run before the insert helpers.
 */
using System;

namespace dgp230B
{	/// <summary>Implements the EvdefenStatement class for the MongoDB provider.</summary>
	/// <remarks>The EvdefenStatement class is used to execute various other EvdeFen statements, such as the LAST_RESULT_INFO
	/// queries and the statements that fill #TEMP tables.</remarks>
	internal sealed class PeI : RZ
	{
		private PbZ tempTable;
		/// <summary>
		/// Indexed by field position; a null entry leaves that literal unconverted.
		/// </summary>
		private Peb[] converters;
		
		/// <summary>
		/// Runs Mx, Mj and MM in that order, then sets P; the value returned here is always null.
		/// </summary>
		public override Hk Me()
		{
			Mx();

			Mj();
			MM();

			P = new HI(bni, new jPb(C, 1));
			Hk result = null;
			return result;
		}

		protected internal override void MM()
		{
			if (C.X() != null)
			{
				string table = C.X().G();
				if (table != null)
				{
					table = PXu.L(table);
					M = new PcF(M.k(), M.c(), table);
					if (Ga.uQ("LastResultInfo", table))
					{
						RT rt = bni.HA();
						if (!rt.U("LastResultInfo"))
						{
							rt.U();
						}
					}

					// C is replaced by a clone whose target is the rebuilt M, so every later step
					// sees the normalized table name.
					Pcu clone = (Pcu)C.Ag();
					clone.X().TT(M);
					C = clone;

					if (C.ff() != null)
					{
						FH metaData = GetTableMetadata();

						PTk<PTG> se = C.ff().Al();
						int fieldCount = se.m();
						converters = new Peb[fieldCount];

						tempTable = bni.Nl().p().J(M, true);

						for (int i = 0; i < fieldCount; i++)
						{
							PTG fe = se.f(i);
							tempTable.L(fe);
							bool ser = fe.sH();
							// Fields with sH() true are filled from parameters in InsertValues.
							// Only string literals get a converter, and only when the stored
							// column's R() code is 5, 6, 7, 8 or 15.
							if ((ser == false) && (fe.b().b() is string))
							{
								if (metaData != null && metaData.h(fe.U()))
								{
									jWj column = metaData.G(fe.U());
									int flt = column.R();
									if ((flt == 7) || (flt == 8) || (flt == 15) || (flt == 6) || (flt == 5))
									{
										int flen = column.h();
										converters[i] = new Peb(bni.He(), bni.NZ(), flt, flen);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// PTF, PLP and PLv statements are applied through oc and answered with an m(0) result. Any
		/// other non-insert statement is planned with uP and run with KM.
		/// </summary>
		protected internal override eD Ms()
		{

			Pbu oc = bni.Nl().p();
			PHR st = C.X();
			eD rs;
			if ((st is PLu))
			{
				PLu sp = (PLu)st;

				if (sp.U() != null)
				{
					rs = InsertFromQuery((PLu)st, tempTable);
				}
				else
				{
					rs = InsertValues((PLu)st, tempTable);
				}
			}
			else if ((st is PTF))
			{
				oc.n((PTF)st);
				rs = (new Pes(bni, null)).m(0).L();
			}
			else if ((st is PLP))
			{
				oc.E((PLP)st);
				rs = (new Pes(bni, null)).m(0).L();
			}
			else if ((st is PLv))
			{
				oc.S((PLv)st);
				rs = (new Pes(bni, null)).m(0).L();
			}
			else
			{
				P = oc.uP(new jPb(C, E, null, null));
				rs = oc.KM(P, u, bnl);
			}

			return rs;
		}

		/// <summary>
		/// Builds one row with coll.X() slots and places each field at the column index found by
		/// its name. Parameter fields consume entries of u in order: for VALUES (?, 'a', ?) the
		/// markers take entries 0 and 1, while the literal uses converters[1].
		/// </summary>
		private eD InsertValues(PLu spe, PbZ coll)
		{
			if (tempTable != null)
			{
				PTk<PTG> fields = spe.Al();
				int k;
				int paramIndex = 0;
				vvG row = new vvG(coll.X());
				row.b(coll.X());
				for (int i = 0; i < fields.m(); i++)
				{
					PTG se = fields.f(i);
					k = coll.E(se.U());

					string fstr = null;
					if (se.sH())
					{
                        if (paramIndex >= u.m())
						{
                            throw new yR("EvdeFenStatement", Zc.X("Unable to bind the parameter: {0}.",
                                new object[] { ((PNe)se.sN()).D() }));
						}
						jWZ param = u.f(paramIndex++);
                        if (param == null)
						{
                            throw new yR("EvdeFenStatement", Zc.X("Unable to bind the parameter: {0}.",
                                new object[] { ((PNe)se.sN()).D() }));
						}
						fstr = PNu.c(param.o(), null, bni.NB(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						fstr = GetFieldValue(se, i);
					}

					// Null values, including FLT_NULL literals, are stored as vOP.Q.
					row.S(k, fstr == null ? vOP.Q : fstr);

				}
				coll.i(row);
			}
			
			return (new Pes(bni, null)).m(1).L();
		}

		private eD InsertFromQuery(PLu spe, PbZ coll)
		{
			if (tempTable != null)
			{
				PcH createTmpQuery = spe.U();
				RZ stmt = new NZ().wA(bni, new Pcu(createTmpQuery));
				eD rs = stmt.CC(u);
				while (rs.Nx())
				{
					// Columns are expanded again for each result row. A count that differs from
					// coll.X() throws, and rows already added stay in the table.
					PTk<PTG> fields = ExpandColumns(createTmpQuery);
					if (fields.m() != coll.X())
						throw Zc.q("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table", new object[0]);
					vvG row = new vvG(coll.X());
					row.b(coll.X());
					for (int i = 0; i < fields.m(); i++)
					{
						string fstr = (string)rs.ur(i, 16);
						row.S(i, fstr == null ? vOP.Q : fstr);
					}
					coll.i(row);
				}
			}

			return (new Pes(bni, null)).m(1).L();
		}

		/// <summary>
		/// Any exception from the metadata lookup is logged through bni.KC and becomes null, so MM
		/// skips converters instead of failing.
		/// </summary>
		private FH GetTableMetadata()
		{
			string tableName = M.D();
			tableName = (tableName == null) ? null : PXu.L(tableName);

			aO sOptions = new aO();
			sOptions.M = true;
			sOptions.f = false;
			sOptions.V = false;
			FH mt;
			try
			{
				mt = new FH(bni.b(M.k(),
								 M.c(),
								 tableName,
								 sOptions));
			}
			catch (System.Exception x)
			{
                bni.KC(1, XH.TP, Ga.Ld(x), new object[0]);
				mt = null;
			}
			return (mt);
		}

		private string GetFieldValue(PTG se, int i)
		{
			PNu fi_ = se.b();
			object vi = fi_.b();

			string rs;
			if (fi_.o() == PNO.FLT_NULL)
			{
				rs = null;
			}
			else if ((vi is string) && (converters[i] != null))
			{
				rs = converters[i].X((string)vi);
			}
			else
			{
				rs = fi_.a(null);
			}

			return rs;
		}

		private PTk<PTG> ExpandColumns(PcH createTmpQuery)
		{
			PTk<PTG> rs = new PTk<PTG>();
			PTk<PTG> cols = createTmpQuery.Al();
			for (int i = 0; i < cols.m(); i++)
			{
				PTG col = cols.f(i);
				if (col is PNs)
				{
					jWj[] metaData;
					if (PNy.R(createTmpQuery.G()))
					{
						metaData = tempTable.f();
					}
					else
					{
						PcF table = createTmpQuery.AY();
						metaData = bni.uC(table.k(), table.c(), table.D());
					}

					jWj[] mds = metaData;
					for (int j = 0; j < mds.Length; j++)
					{
						jWj md = mds[j];
						rs.Add(new PLX(md.a()));
					}
				}
				else {
					rs.Add(col);
				}
			}

			return rs;
		}
	}

	/// <summary>
	/// Parses a string with the result format for a type code and scale, then writes the parsed
	/// value with the column format.
	/// </summary>
	internal sealed class Peb
	{
		private ZN columnFormat;
		private ZN resultFormat;
		private int dataType;
		private int scale;
		
		public Peb(ZN colDF, ZN rsDF, int dataType, int scale)
		{
			columnFormat = colDF;
			columnFormat.Wk(true);
			resultFormat = rsDF;
			resultFormat.Wk(true);
			this.dataType = dataType;
			this.scale = scale;
		}

		public string X(string str)
		{
			object input = resultFormat.y(str, dataType, scale);
			string result = columnFormat.WG(input);
			return result;
		}
	}
}
