/*
 * Runs yes-or-no checks over the nodes of a parsed SQL query, and supplies catalog metadata and
 * query execution through a command built around a $sql aggregate stage. vLj is the main walker:
 * its overrides return true or false per node, and for some queries it hands the work to the vLy
 * or vLb walkers, depending on the source table. vLj reads column metadata through RW and the
 * connection settings. vLv, vLk and vLI return rewritten predicate and column nodes. vLX answers
 * catalog calls through vLG and runs queries by building vLu, which takes its command bytes from
 * vLe and its result schema from vLG.TK, while vLO and vLs read reply streams and follow cursors
 * batch by batch.
 */
using System;

namespace dgp230B
{
	/// <summary>
	/// Main query walker. The three fields are filled at the start of jx from the query being
	/// checked, so every other override reads the values of the query most recently passed to jx.
	/// </summary>
	internal sealed class vLj : PkD
	{
		private PcF sourceTable;

		/// <summary>
		/// Passed to U next to a comparison whenever js returns false for that comparison, if set.
		/// </summary>
		private PTX firstCondition;

		private PTX secondCondition;

		/// <summary>
		/// Chooses how the query is checked. A PcR query gives t(1). When vRT.U resolves the source
		/// table against bvx, the query is wrapped as jPb(Pcu(b), 1) and handed to vLy if the
		/// table's h() is set, or to vLb if it is not. Otherwise the value of
		/// jH().NN(String.Empty), read through Ga.uF with false, picks base.jx when it is false and
		/// t(0) when it is true or unreadable.
		/// </summary>
		protected internal override Pku jx(PcH b)
		{
			// js and jd read these fields while the walk started below is running, so they are
			// assigned before anything else.
			sourceTable = b.AY();
			firstCondition = b.b();
			secondCondition = b.E();
			vLy strictValidator;
			Exception error;
			vLb simpleValidator;
			Pku result;
			bool check = !(b is PcR);
			if (!check)
			{
				result = t((jPP)1);
			}
			else
			{
				check = vRT.U(sourceTable, bvx) == null;
				if (!check)
				{
					check = sourceTable.h() == null;
					if (!check)
					{
						strictValidator = new vLy();
						strictValidator.CV(bvx);
						try
						{
							// Any failure from the nested walker is rethrown as SystemException,
							// with the original as the inner exception and vIW.m's text as the
							// message.
							result = strictValidator.jw(new jPb(new Pcu((PHR)b), 1));
						}
						catch (Exception ex)
						{
							error = ex;
							throw new SystemException(vIW.m(error), error);
						}
					}
					else
					{
						simpleValidator = new vLb();
						simpleValidator.CV(bvx);
						try
						{
							// Same wrapping as the vLy branch.
							result = simpleValidator.jw(new jPb(new Pcu((PHR)b), 1));
						}
						catch (Exception ex)
						{
							error = ex;
							throw new SystemException(vIW.m(error), error);
						}
					}
				}
				else
				{
					// An exception here is swallowed, so an unreadable value falls through to t(0)
					// rather than to base.jx.
					try
					{
						check = Ga.uF(this.jH().NN(String.Empty), false);
						if (!check)
						{
							result = base.jx(b);
							return result;
						}
					}
					catch (Exception)
					{
					}
					result = t((jPP)0);
				}
			}
			return result;
		}

		/// <summary>
		/// For a statement whose sY().h() is (PNH)6 or (PNH)3, builds a fresh Pcc that selects a
		/// single PNs column from the same X().AY() and X().AQ() as the original. It then calls
		/// t(0) and checks that query through jx instead. Every other statement goes to base.jN.
		/// </summary>
		public override Pku jN(jPb b)
		{
			Pcc query;
			PTk<PTG> columns;
			Pku result;
			bool check = b.sY().h() != (PNH)6 && !(b.sY().h() == (PNH)3);
			if (!check)
			{
				query = new Pcc((Hs)null);
				columns = new PTk<PTG>();
				columns.Add(new PNs());
				query.TC(columns);
				query.TT(b.sY().X().AY());
				query.TM(b.sY().X().AQ());
				t((jPP)0);
				result = jx(query);
			}
			else
			{
				result = base.jN(b);
			}
			return result;
		}

		/// <summary>
		/// Only PLb nodes for which PNy.W on the function's U() is true are checked here;
		/// everything else goes to base.jT. Such a function gets t(2), U and false when its first
		/// argument is a PNe or another PLb, or when that argument is a PLX column for which vNy.Ts
		/// gives true with the separator's first character.
		/// </summary>
		protected internal override bool jT(PTG b)
		{
			PLb function;
			PTX firstArgument;
			PLX column;
			string separator;
			bool result;
			bool check = !(b is PLb) || !PNy.W(b.U());
			if (!check)
			{
				function = (PLb)b;
				firstArgument = function.y().f(0);
				check = !(firstArgument is PNe) && !(firstArgument is PLb);
				if (!check)
				{
					t((jPP)2);
					U(b);
					result = false;
				}
				else
				{
					check = !(firstArgument is PLX);
					if (!check)
					{
						column = (PLX)firstArgument;
						// The separator is "." when bvx is null; otherwise it is what Ga.uO
						// returns for the "PeriodsSeparator" setting with "." as its second
						// argument. Only separator[0] is used below.
						separator = ".";
						check = bvx == null;
						if (!check)
						{
							separator = Ga.uO(bvx.NN("PeriodsSeparator"), ".");
						}
						check = !vNy.Ts(column.U(), separator[0]);
						if (!check)
						{
							t((jPP)2);
							U(b);
							result = false;
							return result;
						}
					}
					result = base.jT(b);
				}
			}
			else
			{
				result = base.jT(b);
			}
			return result;
		}

		/// <summary>
		/// Checks PTL comparisons; other nodes go to base.js. It returns true in two cases only. In
		/// the first, the left side is a PLb whose name, after Ga.US, matches an entry of vNW.M or
		/// vNW.s through Ga.uQ. In the second, the left side is a PLX, the right side is not a PLX,
		/// column metadata is found, and the operator rules below allow the column. Every false
		/// result calls t(2), then U on the comparison, then U on secondCondition and on
		/// firstCondition when they are set.
		/// </summary>
		protected internal override bool js(PTX b)
		{
			PTL comparison;
			PTX left;
			PTX right;
			string functionName;
			bool supported;
			string[] names;
			PLX column;
			jWj columnInfo;
			string database;
			FH tableInfo;
			bool pushable;
			bool isSpecialType, result;
			bool check = !(b is PTL);
			if (!check)
			{
				comparison = (PTL)b;
				left = comparison.G();
				right = comparison.m();
				check = !(left is PLb);
				if (!check)
				{
					functionName = Ga.US(((PLb)left).U());
					supported = false;
					names = vNW.M;
					// Both lists are scanned in full without breaking; a match in either one sets
					// supported.
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						check = !Ga.uQ(name, functionName);
						if (!check)
						{
							supported = true;
						}
					}
					names = vNW.s;
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						check = !Ga.uQ(name, functionName);
						if (!check)
						{
							supported = true;
						}
					}
					check = !supported;
					if (!check)
					{
						result = true;
					}
					else
					{
						t((jPP)2);
						U(comparison);
						check = secondCondition == null;
						if (!check)
						{
							U(secondCondition);
						}
						check = firstCondition == null;
						if (!check)
						{
							U(firstCondition);
						}
						result = false;
					}
				}
				else
				{
					// Comparing a column with another column gives false before any metadata
					// lookup.
					check = !(right is PLX);
					if (!check)
					{
						t((jPP)2);
						U(comparison);
						check = secondCondition == null;
						if (!check)
						{
							U(secondCondition);
						}
						check = firstCondition == null;
						if (!check)
						{
							U(firstCondition);
						}
						result = false;
					}
					else
					{
						check = left is PLX;
						if (!check)
						{
							t((jPP)2);
							U(comparison);
							check = secondCondition == null;
							if (!check)
							{
								U(secondCondition);
							}
							check = firstCondition == null;
							if (!check)
							{
								U(firstCondition);
							}
							result = false;
						}
						else
						{
							column = (PLX)left;
							columnInfo = null;
							// The database is the source table's c() or else the "database"
							// setting. The table is the D() of the column's own sw() table when it
							// has one, else the source table's. Any exception leaves columnInfo
							// null, which gives false, as does a null bvx.
							check = bvx == null;
							if (!check)
							{
								try
								{
									database = sourceTable.c() != null ? sourceTable.c() : bvx.NN("database");
									tableInfo = RW.b(bvx, null, database, column.sw() == null ? sourceTable.D() : column.sw().D());
									columnInfo = tableInfo.G(column.U());
								}
								catch (Exception)
								{
								}
							}
							check = columnInfo != null;
							if (!check)
							{
								t((jPP)2);
								U(comparison);
								check = secondCondition == null;
								if (!check)
								{
									U(secondCondition);
								}
								check = firstCondition == null;
								if (!check)
								{
									U(firstCondition);
								}
								result = false;
							}
							else
							{
								pushable = true;
								// True when vMv.D(7) matches, by Ga.uQ, either the column's z() or
								// its "other:datasourcedatatype" property.
								isSpecialType = Ga.uQ(vMv.D(7), columnInfo.z()) || Ga.uQ(vMv.D(7), columnInfo.TQ("other:datasourcedatatype"));
								// Operator (PMa)11 needs R() == 16, isSpecialType false and
								// vMv.f(z()) false. Operators 2 to 5 need R() in {6, 7, 8, 11, 12,
								// 15, 16} or isSpecialType; for example, R() 9 with isSpecialType
								// false gives false. Operator 12 fails only when its right side is
								// a Pca. Any other operator passes.
								check = !(comparison.a() == (PMa)11);
								if (!check)
								{
									check = columnInfo.R() == 16 && !isSpecialType && !vMv.f(columnInfo.z());
									if (!check)
									{
										pushable = false;
									}
								}
								else
								{
									check = comparison.a() != (PMa)2 && comparison.a() != (PMa)3 && comparison.a() != (PMa)5 && !(comparison.a() == (PMa)4);
									if (!check)
									{
										check = columnInfo.R() == 8 || columnInfo.R() == 11 || columnInfo.R() == 12 || columnInfo.R() == 15 || columnInfo.R() == 7 || columnInfo.R() == 6 || columnInfo.R() == 16 ? true : isSpecialType;
										if (!check)
										{
											pushable = false;
										}
									}
									else
									{
										check = comparison.a() != (PMa)12 || !(right is Pca);
										if (!check)
										{
											pushable = false;
										}
									}
								}
								check = !pushable;
								if (!check)
								{
									result = true;
								}
								else
								{
									t((jPP)2);
									U(comparison);
									check = secondCondition == null;
									if (!check)
									{
										U(secondCondition);
									}
									check = firstCondition == null;
									if (!check)
									{
										U(firstCondition);
									}
									result = false;
								}
							}
						}
					}
				}
			}
			else
			{
				result = base.js(b);
			}
			return result;
		}

		/// <summary>
		/// For a PcF with co() true, returns true only when vRT.U resolves it against bvx and
		/// h().R().cD() is true; otherwise it calls t(2) and U on b.h() and returns false. Tables
		/// with co() false go to base.jA.
		/// </summary>
		protected internal override bool jA(PcF b)
		{
			vRT tableRef;
			bool result;
			bool check = !b.co();
			if (!check)
			{
				tableRef = vRT.U(b, bvx);
				check = tableRef == null || !b.h().R().cD();
				if (!check)
				{
					result = true;
				}
				else
				{
					t((jPP)2);
					U(b.h());
					result = false;
				}
			}
			else
			{
				result = base.jA(b);
			}
			return result;
		}

		/// <summary>
		/// Only PLX nodes reach base.jI; any other expression gives t(2), U on it, and false.
		/// </summary>
		protected internal override bool jI(PTX b)
		{
			bool result;
			bool isColumn = b is PLX;
			if (!isColumn)
			{
				t((jPP)2);
				U(b);
				result = false;
			}
			else
			{
				result = base.jI(b);
			}
			return result;
		}

		/// <summary>
		/// PLb expressions give false at once. For a PLX, the source table's columns are listed
		/// through jH().uC, with the database taken from sourceTable.c() or the "database" setting.
		/// The first column whose a() matches the column's U() by Ga.uQ is taken. If that match has
		/// a __SOURCE_BSON_TYPE_NAME property for which Ga.UG is false, and vMv.k maps it to 4, the
		/// result is false; every other case goes to base.jd.
		/// </summary>
		protected internal override bool jd(PcX b)
		{
			PTX expression = b.y();
			jWj match;
			jWj[] columns;
			int bsonType;
			bool result;
			bool check = !(expression is PLb);
			if (!check)
			{
				t((jPP)2);
				U(b);
				result = false;
			}
			else
			{
				check = !(expression is PLX);
				if (!check)
				{
					match = null;
					columns = new jWj[0];
					try
					{
						// A listing failure is swallowed and leaves the empty array, so no match
						// is found and the node goes to base.jd.
						columns = this.jH().uC(null, sourceTable.c() != null ? sourceTable.c() : this.jH().NN("database"), sourceTable.D());
					}
					catch (Exception)
					{
					}
					for (int i = 0; i < columns.Length; i++)
					{
						jWj candidate = columns[i];
						check = !Ga.uQ(candidate.a(), ((PLX)expression).U());
						if (!check)
						{
							match = candidate;
							break;
						}
					}
					check = match == null || Ga.UG(match.TQ("__SOURCE_BSON_TYPE_NAME"));
					if (!check)
					{
						bsonType = vMv.k(match.TQ("__SOURCE_BSON_TYPE_NAME"));
						check = !(bsonType == 4);
						if (!check)
						{
							t((jPP)2);
							U(b);
							result = false;
							return result;
						}
					}
				}

				result = base.jd(b);
			}
			return result;
		}
	}

	/// <summary>
	/// Rewrites a PTL with operator (PMa)6 whose right side gives sK() true and whose literal o()
	/// is (PNO)2. The result is a PTH that joins the original comparison, through (PLN)1, with a
	/// new (PMa)7 comparison of the same left side against K. Other PTL nodes are returned as they
	/// are, without base.wB; non-PTL nodes go to base.wB.
	/// </summary>
	internal sealed class vLv : uQ
	{
		/// <summary>
		/// Static, so the same PNe instance is placed into every comparison this class creates.
		/// </summary>
		private static PNe K = new PNe(PNu.W());

		protected override PTM wB(PTM b)
		{
			PTL comparison;
			PNu literal;
			PTL replacement;
			PTM result;
			bool check = !(b is PTL);
			if (!check)
			{
				comparison = (PTL)b;
				check = comparison.a() != (PMa)6 || !comparison.m().sK();
				if (!check)
				{
					literal = comparison.m().su();
					check = !(literal.o() == (PNO)2);
					if (!check)
					{
						replacement = new PTL(comparison.G(), ((PMa)7), K);
						result = new PTH(comparison, (PLN)1, replacement);
						return result;
					}
				}
				result = comparison;
			}
			else
			{
				result = base.wB(b);
			}
			return result;
		}
	}

	/// <summary>
	/// Matches a PTN whose k() is a PTL with operator (PMa)11. It returns a PTH that joins the
	/// whole PTN, through (PLN)1, with a (PMa)7 comparison of the inner comparison's left side
	/// against Q; anything else goes to base.wB.
	/// </summary>
	internal sealed class vLk : uQ
	{
		private static PNe Q = new PNe(PNu.W());

		protected override PTM wB(PTM b)
		{
			PTL replacement;
			PTM result;
			bool check = !(b is PTN) || !(((PTN)b).k() is PTL) || !(((PTL)(((PTN)b).k())).a() == (PMa)11);
			if (!check)
			{
				replacement = new PTL(((PTL)(((PTN)b).k())).G(), ((PMa)7), Q);
				result = new PTH(b, (PLN)1, replacement);
			}
			else
			{
				result = base.wB(b);
			}
			return result;
		}
	}

	/// <summary>
	/// Rewrites column references using the table metadata given to the constructor, and only while
	/// baq is (PMQ)1; otherwise every node is returned unchanged.
	/// </summary>
	internal sealed class vLI : uQ
	{
		private readonly FH tableInfo;

		public vLI(FH b)
		{
			this.tableInfo = b;
		}

		protected override PTG wB(PTG b)
		{
			jWj columnInfo;
			PTG column, result;
			bool check = baq == (PMQ)1;
			if (!check)
			{
				result = b;
			}
			else
			{
				// For a PLX, the metadata column with the same U() is looked up, and a yR from the
				// lookup is swallowed. When the column exists and has an "other:bsonpath"
				// property, it is replaced by a new PLX with the original sw() and X() and that
				// property as its name, carrying a PTu built from the metadata. Non-PLX nodes are
				// returned unchanged and are not passed to base.wB.
				check = !(b is PLX);
				if (!check)
				{
					columnInfo = null;
					try
					{
						columnInfo = tableInfo.G(b.U());
					}
					catch (yR)
					{
					}
					check = !(null == columnInfo);
					if (!check)
					{
						result = b;
						return result;
					}
					check = columnInfo.TQ("other:bsonpath") == null;
					if (!check)
					{
						column = new PLX(b.sw(), columnInfo.TQ("other:bsonpath"), b.X());
						column.G(new PTu(columnInfo));
						result = column;
						return result;
					}
				}
				result = b;
			}
			return result;
		}
	}

	/// <summary>
	/// Walker used by vLj.jx when the source table has no h(). jM and jj return false for every
	/// node, jC returns false for every PLb, and each of these calls U on the node; only jM also
	/// calls t(2). jw calls t(0) before delegating.
	/// </summary>
	internal sealed class vLb : PkG
	{
		protected internal override bool jM(PTX b)
		{
			t(((jPP)2));
			U(b);
			bool result = false;
			return result;
		}

		public override Pku jw(jPb b)
		{
			t((jPP)0);
			Pku result = base.jw(b);
			return result;
		}

		protected internal override bool jC(PTG b)
		{
			bool result;
			bool check = !(b is PLb);
			if (!check)
			{
				U(b);
				result = false;
			}
			else
			{
				result = base.jC(b);
			}
			return result;
		}

		protected internal override bool jj(PTX b)
		{
			U(b);
			bool result = false;
			return result;
		}
	}

	/// <summary>
	/// Walker used by vLj.jx when the source table has h(). jw must run first, because it copies
	/// the source table and the two conditions from b.sY().t() into the fields that jM reads.
	/// </summary>
	internal sealed class vLy : PkG
	{
		private PcF sourceTable;

		private PTX firstCondition;

		private PTX secondCondition;

		/// <summary>
		/// For a PTL, returns true only when all of these hold: the right side is a PNe, the left
		/// side is a PLX, neither the column's sw() table nor sourceTable.h().R() resolves through
		/// vRT.U with bvd, and both tables give cD() true. The first two failures also pass both
		/// conditions to U; the last one passes only the comparison.
		/// </summary>
		protected internal override bool jM(PTX b)
		{
			PTL comparison;
			PTX left, right;
			PLX column;
			PcF columnTable, joinTable;
			bool result;
			bool check = !(b is PTL);
			if (!check)
			{
				comparison = (PTL)b;
				left = comparison.G();
				right = comparison.m();
				check = right is PNe;
				if (!check)
				{
					t(((jPP)2));
					U(comparison);
					check = secondCondition == null;
					if (!check)
					{
						U(secondCondition);
					}
					check = firstCondition == null;
					if (!check)
					{
						U(firstCondition);
					}
					result = false;
				}
				else
				{
					check = left is PLX;
					if (!check)
					{
						t(((jPP)2));
						U(comparison);
						check = secondCondition == null;
						if (!check)
						{
							U(secondCondition);
						}
						check = firstCondition == null;
						if (!check)
						{
							U(firstCondition);
						}
						result = false;
					}
					else
					{
						column = (PLX)left;
						columnTable = column.sw();
						joinTable = this.sourceTable.h().R();
						check = vRT.U(joinTable, bvd) != null || vRT.U(columnTable, bvd) != null || !joinTable.cD() || !columnTable.cD();
						if (!check)
						{
							result = true;
						}
						else
						{
							t(((jPP)2));
							U(comparison);
							result = false;
						}
					}
				}
			}
			else
			{
				result = base.jM(b);
			}
			return result;
		}

		public override Pku jw(jPb b)
		{
			this.sourceTable = b.sY().t().AY();
			firstCondition = b.sY().t().b();
			secondCondition = b.sY().t().E();
			t((jPP)0);
			Pku result = base.jw(b);
			return result;
		}

		/// <summary>
		/// PLM nodes whose R() resolves through vRT.U with bvd give false after U, with no t(2)
		/// call; others go to base.jH.
		/// </summary>
		protected internal override bool jH(PLM b)
		{
			bool result;
			bool check = vRT.U(b.R(), bvd) == null;
			if (!check)
			{
				U(b);
				result = false;
			}
			else
			{
				result = base.jH(b);
			}
			return result;
		}

		/// <summary>
		/// Every PLb gives t(2), U and false; other nodes go to base.jC.
		/// </summary>
		protected internal override bool jC(PTG b)
		{
			bool result;
			bool check = !(b is PLb);
			if (!check)
			{
				t(((jPP)2));
				U(b);
				result = false;
			}
			else
			{
				result = base.jC(b);
			}
			return result;
		}
	}

	/// <summary>
	/// Connection-level provider. Every server call goes through the vHa registry under
	/// connectionKey, and the default database comes from connectionInfo.dsr. connectionInfo stays
	/// null until the constructor finds an entry or uN runs.
	/// </summary>
	internal class vLX : Dc
	{
		private MH settings;

		private vTL connectionInfo;

		private string connectionKey;

		private readonly vHa connections;

		/// <summary>
		/// Format options passed to PHF both when vLG.TK sends a query text and when vLe writes the
		/// $sql statement, so both texts are built with the same options.
		/// </summary>
		public static PHs k = new PHs("\"{0}\"", "@{0}", true, false, false, false, false);

		/// <summary>
		/// The settings are registered under their "_userconnection" value before the entry is read
		/// back; if no entry comes back, connectionInfo stays null.
		/// </summary>
		public vLX(MH b)
		{
			settings = b;
			connectionKey = settings.NN("_userconnection");
			connections = new vHa();
			connections.G(connectionKey, b);
			vTW entry = connections.L(connectionKey);
			bool check = entry == null;
			if (!check)
			{
				connectionInfo = entry.dsi;
			}
		}

		public jWP[] uu()
		{
			jWP[] result = ((cc)settings).NP();
			return result;
		}

		/// <summary>
		/// Lists catalogs. A null b is replaced by settings.NI(). If connection.S(vTM.i) throws,
		/// the error is rethrown when Ga.UG is true for dsr; otherwise a single jPj built from b
		/// and dsr is returned instead of the vLG listing.
		/// </summary>
		public jPj[] uF(string b)
		{
			bool check = !(b == null);
			if (!check)
			{
				b = settings.NI();
			}
			vHR connection = connections.G(connectionKey);
			try
			{
				connection.S(vTM.i);
			}
			catch (Exception)
			{
				check = !Ga.UG(connectionInfo.dsr);
				if (!check)
				{
					throw;
				}
				jPj[] single = new jPj[1];
				single[0] = new jPj(b, connectionInfo.dsr, null);
				return single;
			}
			vLG metadata = new vLG(connection, b);
			return metadata.b();
		}

		/// <summary>
		/// A null type list means both "TABLE" and "VIEW". Each entry is compared with both names,
		/// so a repeated entry collects the same objects again, and an unknown entry adds nothing.
		/// </summary>
		public jPX[] A(string b, string g, string h, string[] i)
		{
			bool check;
			if (i == null)
			{
				string[] defaultTypes = new string[2];
				defaultTypes[0] = "TABLE";
				defaultTypes[1] = "VIEW";
				i = defaultTypes;
			}
			PsG collected = new PsG();
			string[] types = i;
			for (int index = 0; index < types.Length; index++)
			{
				string type = types[index];
				check = !Ga.uQ("TABLE", type);
				if (!check)
				{
					CollectTables(b, g, collected);
				}
				check = !Ga.uQ("VIEW", type);
				if (!check)
				{
					CollectViews(b, g, collected);
				}
			}
			jPX[] result = collected.k();
			return result;
		}

		/// <summary>
		/// g falls back to dsr when Ga.UG is true for it. If Ga.UG is still true, every catalog
		/// from uF is scanned, and a failure on one is passed to connection.TH with 1 so that the
		/// rest still run; otherwise only g is scanned.
		/// </summary>
		private void CollectTables(string b, string g, PsG h)
		{
			bool check = !(b == null);
			if (!check)
			{
				b = settings.NI();
			}
			check = !Ga.UG(g);
			if (!check)
			{
				g = connectionInfo.dsr;
			}
			vHR connection = connections.G(connectionKey);
			vLG metadata = new vLG(connection, b);
			check = !Ga.UG(g);
			if (!check)
			{
				jPj[] databases = uF(b);
				for (int index = 0; index < databases.Length; index++)
				{
					jPj database = databases[index];
					try
					{
						AddTables(connection, database.a(), metadata, h);
					}
					catch (Exception ex)
					{
						connection.TH(Ga.Ld(ex), 1);
					}
				}
			}
			else
			{
				AddTables(connection, g, metadata, h);
			}
		}

		/// <summary>
		/// connection.S(g) is called before h.gw reads the table list for g.
		/// </summary>
		private static void AddTables(vHR b, string g, vMv h, PsG i)
		{
			b.S(g);
			i.S(h.gw(g));
		}

		/// <summary>
		/// Same flow as CollectTables, but it reads through a vRa and its gu instead of vLG.gw.
		/// </summary>
		private void CollectViews(string b, string g, PsG h)
		{
			bool check = !(b == null);
			if (!check)
			{
				b = settings.NI();
			}
			check = !Ga.UG(g);
			if (!check)
			{
				g = connectionInfo.dsr;
			}
			vHR connection = connections.G(connectionKey);
			vMv metadata = new vRa(connection, b);
			check = !Ga.UG(g);
			if (!check)
			{
				jPj[] databases = uF(b);
				for (int index = 0; index < databases.Length; index++)
				{
					jPj database = databases[index];
					try
					{
						AddViews(database.a(), connection, metadata, h);
					}
					catch (Exception ex)
					{
						connection.TH(Ga.Ld(ex), 1);
					}
				}
			}
			else
			{
				AddViews(g, connection, metadata, h);
			}
		}

		private static void AddViews(string b, vHR g, vMv h, PsG i)
		{
			g.S(b);
			i.S(h.gu(b));
		}

		/// <summary>
		/// Column listing for table h. Unlike the collectors, a database that still fails Ga.UG
		/// after the dsr fallback throws instead of scanning every catalog.
		/// </summary>
		public jWj[] s(string b, string g, string h, string i)
		{
			bool check = !(b == null);
			if (!check)
			{
				b = settings.NI();
			}
			check = !Ga.UG(g);
			if (!check)
			{
				g = connectionInfo.dsr;
			}
			check = !Ga.UG(g);
			if (!check)
			{
				throw vTO.G(null, "The Database can't be empty.", new object[0]);
			}
			vHR connection = connections.G(connectionKey);
			connection.S(g);
			vLG metadata = new vLG(connection, b);
			jWj[] result = metadata.Te(g, h);
			return result;
		}

		/// <summary>
		/// Kw, d, KH and KC return new empty arrays without any server call.
		/// </summary>
		public jWF[] Kw(string b, string g, string h)
		{
			jWF[] result = new jWF[0];
			return result;
		}

		public jWD[] d(string b, string g, string h, int i)
		{
			jWD[] result = new jWD[0];
			return result;
		}

		/// <summary>
		/// Delegates to RW.U with the settings cast to cc.
		/// </summary>
		public jWs[] KN(string b, string g, string h)
		{
			jWs[] result = RW.U((cc)settings, b, g, h);
			return result;
		}

		public jPk[] KH(string b, string g, string h)
		{
			jPk[] result = new jPk[0];
			return result;
		}

		public jPI[] KC(string b, string g, string h)
		{
			jPI[] result = new jPI[0];
			return result;
		}

		public Hk uP(jPb b)
		{
			Hk result = new HI(settings, b);
			return result;
		}

		public jWa uO(Hk b)
		{
			jWa result = null;
			return result;
		}

		/// <summary>
		/// Runs the statement held by b. The database is c() of the query's X().AY() table when
		/// there is one, else dsr. connection.S is called with it before vLu builds and runs the
		/// command.
		/// </summary>
		public eD KM(Hk b, jPW g, int h)
		{
			jPb statement = b.Hg();
			Pcu query = statement.sY();
			PcF table = query.X() != null ? query.X().AY() : null;
			bool check = table == null || table.c() == null;
			string database;
			if (!check)
			{
				database = table.c();
			}
			else
			{
				database = connectionInfo.dsr;
			}
			vHR connection = connections.G(connectionKey);
			connection.S(database);
			vLu executor = new vLu(settings, connection, query.X(), g);
			eD result = executor.YP();
			return result;
		}

		/// <summary>
		/// Calls connection.S with dsr only when Ga.UG is false for it. A yR from that call is
		/// rethrown as an error naming executeQuery and carrying the yR text.
		/// </summary>
		public void uw()
		{
			vHR connection = connections.G(connectionKey);
			try
			{
				bool check = Ga.UG(connectionInfo.dsr);
				if (!check)
				{
					connection.S(connectionInfo.dsr);
				}
			}
			catch (yR ex)
			{
				string method = "executeQuery";
				string message = "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.";
				object[] args = new object[1];
				args[0] = Ga.Ld(ex);
				throw vTO.G(method, message, args);
			}
		}

		/// <summary>
		/// Replaces connectionInfo with a fresh vTL.c(settings) and calls E on it; later calls read
		/// dsr from this object.
		/// </summary>
		public void uN()
		{
			connectionInfo = vTL.c(settings);
			connectionInfo.E();
		}

		/// <summary>
		/// Passes connectionKey to connections.f.
		/// </summary>
		public void uH()
		{
			connections.f(connectionKey);
		}

		public void uC()
		{
		}

		public void ug(bool b)
		{
		}

		public void uM()
		{
		}

		public void uj()
		{
		}

		public void ux()
		{
		}

		public void uY(int b)
		{
		}

		public void ul(Hk b)
		{
		}

		public Dc KZ()
		{
			Dc result = null;
			return result;
		}

		public int ue()
		{
			int result = 0;
			return result;
		}

		public bool uK()
		{
			bool result = false;
			return result;
		}
	}

	internal sealed class vLG : vMv
	{
		private static readonly vNy[] q;
		private static readonly vNy[] A;

		/// <summary>
		/// q and A are built by vNy.TT from name lists given twice in the same order; Te reads q[0]
		/// and q[2], and TK reads A[0] and A[1].
		/// </summary>
		static vLG()
		{
			string[] names = new string[3];
			names[0] = "ok";
			names[1] = "metadata.description";
			names[2] = "schema";
			string[] schemaPaths = names;
			names = new string[3];
			names[0] = "ok";
			names[1] = "metadata.description";
			names[2] = "schema";
			q = vNy.TT(schemaPaths, names);
			names = new string[2];
			names[0] = "ok";
			names[1] = "schema.jsonSchema.properties";
			string[] resultSchemaPaths = names;
			names = new string[2];
			names[0] = "ok";
			names[1] = "schema.jsonSchema.properties";
			A = vNy.TT(resultSchemaPaths, names);
		}

		public vLG(vHR d, string g) : base(d, g)
		{
		}

		/// <summary>
		/// gw and gu set up a vHP with drf, the database d and dre, then return YN or YH
		/// respectively.
		/// </summary>
		public override jPX[] gw(string d)
		{
			vHP reader = new vHP();
			reader.G(drf);
			reader.L(d);
			reader.f(dre);
			jPX[] result = reader.YN();
			return result;
		}

		/// <summary>
		/// Sends "sqlgetschema" with database d and table g, and passes the reply's ok value with 1
		/// to vNW.S. The schema subdocument becomes JSON text through vNP.J, IZ parses it, vMk.L
		/// applies the result to a vTD named g, and X converts that table into columns.
		/// </summary>
		protected internal override jWj[] Te(string d, string g)
		{
			vLc command = new vLc(dre);
			string commandName = "sqlgetschema";
			vsG reply = command.U(commandName, new object[]{d, g});
			vTD table = new vTD(g);
			vNW.S<object>(vNP.m(reply.L().xg(0), q[0]).dpn, (object)1, "sqlGetSchema.ok");
			IZ parser = new IZ();
			((IF)parser).k(string.Empty);
			vNW.o<vsD>(vNP.m(reply.L().xg(0), q[2]), "sqlGetSchema.schema");
			string schemaJson = vNP.J(vNP.m(reply.L().xg(0), q[2]), base.q);
			((IF)parser).c(schemaJson);
			vMk.L(table, parser.y());
			Psk<jWj> columns = X(table, drf, d);
			jWj[] result = columns.a(typeof (jWj));
			return result;
		}

		protected internal override jPX[] gu(string d)
		{
			vHP reader = new vHP();
			reader.G(drf);
			reader.L(d);
			reader.f(dre);
			jPX[] result = reader.YH();
			return result;
		}

		/// <summary>
		/// Result schema of a query: the query is formatted with vLX.k and sent as
		/// "SqlGetResultSchema" for database d, and the reply's ok value is checked the same way as
		/// in Te.
		/// </summary>
		protected internal override jWj[] TK(string d, object g)
		{
			PHR query = (PHR)g;
			PHF formatter = PHF.E();
			formatter.S(vLX.k);
			vLc command = new vLc(dre);
			vsG reply = command.U("SqlGetResultSchema", new object[]{d, formatter.YF(query)});
			vNW.S<object>(vNP.m(reply.L().xg(0), A[0]).dpn, (object)1, "sqlGetResultSchema.ok");
			vNW.o<vsD>(vNP.m(reply.L().xg(0), A[1]), "schema.jsonSchema.properties");
			string properties = vNP.J(vNP.m(reply.L().xg(0), A[1]), base.q);
			// The index after the first ':' goes to vkW.b, and the index of the last '}' in that
			// result goes to vkW.o; the remaining text is wrapped in {"$jsonSchema": ...} before
			// parsing.
			int position = properties.IndexOf(":");
			properties = vkW.b(properties, position + 1);
			position = properties.LastIndexOf("}");
			properties = vkW.o(properties, 0, position);
			IZ parser = new IZ();
			((IF)parser).k(string.Empty);
			((IF)parser).c("{\"$jsonSchema\": " + properties + "}");
			// Columns are added to the vTD in select-list order, named by X(), before vMk.L
			// applies the parsed schema.
			vTD table = new vTD(query.G());
			PTb<PTG> selectedColumns = query.Al().o();
			try
			{
				while (selectedColumns.MoveNext())
				{
					PTG column = selectedColumns.Current;
					table.o.Add(new vTX(column.X(), false));
				}
			}
			finally
			{
				if (!(selectedColumns == null))
				{
					((System.IDisposable)selectedColumns).Dispose();
				}
			}
			vMk.L(table, parser.y());
			Psk<jWj> columns = X(table, drf, d);
			// Each converted column is copied into a jWc through jWc.O, which receives L() and a()
			// twice each.
			Psk<jWj> resultColumns = new Psk<jWj>();
			vvc<jWj> columnEnumerator = columns.c();
			try
			{
				while (columnEnumerator.MoveNext())
				{
					jWj column = columnEnumerator.Current;
					jWc resultColumn = jWc.O(column.E(), column.L(), column.L(), column.a(), column.a(), column);
					resultColumns.Add(resultColumn);
				}
			}
			finally
			{
				if (!(columnEnumerator == null))
				{
					((System.IDisposable)columnEnumerator).Dispose();
				}
			}
			jWj[] result = resultColumns.a(typeof (jWj));
			return result;
		}
	}

	/// <summary>
	/// Base for executors. The constructor stores its four arguments and reads e from the
	/// connection's U(). It sets T from vNW.c on the query's AY() table, or to e.dsr when the query
	/// or its table is null.
	/// </summary>
	internal abstract class vLD
	{
		protected internal readonly MH Q;

		protected internal readonly vHR dty;

		protected internal readonly PHR b;

		protected internal readonly jPW f;

		protected internal readonly vTL e;

		protected internal readonly string T;

		protected internal readonly PcF q;

		protected internal vMv k;

		protected internal vNL M;

		protected internal vMW dtz;

		protected internal vNR dua;

		protected internal vLD(MH d, vHR g, PHR h, jPW i)
		{
			Q = d;
			dty = g;
			b = h;
			f = i;
			this.e = dty.U();
			q = b != null ? b.AY() : null;
			bool check = q == null;
			if (!check)
			{
				T = vNW.c(q, this.e);
			}
			else
			{
				T = this.e.dsr;
			}
		}

		/// <summary>
		/// Sets k and returns this, so calls can be chained.
		/// </summary>
		public vLD a(vMv d)
		{
			k = d;
			vLD self = this;
			return self;
		}

		protected internal abstract eD YP();
	}

	internal sealed class vLu : vLD
	{
		public vLu(MH d, vHR g, PHR h, jPW i) : base(d, g, h, i)
		{
		}

		/// <summary>
		/// Builds the command with vLe and stores it in M.T, replaces k with a new vLG, and fetches
		/// the result columns through TK. It then builds one vNy path per select item and returns a
		/// vNs that reads through vLL and vLH over the reply of vLc.a with T and vTM.u.
		/// </summary>
		protected internal override eD YP()
		{
			this.M = new vNL(T, vTM.u, false);
			vLe builder = new vLe(Q, this.e, new vkk());
			builder.ge(b);
			this.M.T = builder.Yu();
			k = new vLG(dty, Q.NI());
			jWj[] columns = k.TK(T, b);
			vNy[] paths = new vNy[b.Al().m()];
			for (int index = 0; index < b.Al().m(); index++)
			{
				PTG column = b.Al().f(index);
				// Each path uses the item's U() and X(), "," and e.N[0]; for example, the third
				// select item gets y = 2.
				vNy path = vNy.X(new string[]{column.U()}, new string[]{column.X()}, ",", this.e.N[0]);
				path.y = index;
				paths[index] = path;
			}
			// builder.Yu() is called again here, so the command bytes are built a second time
			// rather than read from M.T.
			eD result = new vNs(columns, new vLL(new vLH(dty, new vLc(dty).a(T, vTM.u, 0, -1, builder.Yu())), paths), 0, this.e);
			return result;
		}
	}

	internal sealed class vLe : vMW
	{
		public vLe(MH d, vTL g, vkk h) : base(d, g, h)
		{
		}

		/// <summary>
		/// Writes "aggregate" with value 1, then the pipeline, then the cursor with S.dtb, then
		/// whatever m and U add. S.K and S.C go through vMW.k only when Ga.UG is false for S.K, and
		/// J returns the bytes.
		/// </summary>
		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(null);
			writer.L();
			writer.c("aggregate", (byte)16);
			writer.W((object)1);
			writer.v();
			WritePipeline(writer);
			WriteCursor(writer, S.dtb);
			m(writer);
			U(writer);
			bool check = Ga.UG(S.K);
			if (!check)
			{
				vMW.k(writer, S.K, S.C);
			}
			writer.S();
			byte[] result = writer.J();
			return result;
		}

		/// <summary>
		/// batchSize is written only when g is above zero; for example, S.dtb 0 gives a cursor
		/// entry with no batchSize.
		/// </summary>
		private void WriteCursor(vsH d, int g)
		{
			d.c("cursor", (byte)3);
			bool check = g <= 0;
			if (!check)
			{
				d.c("batchSize", (byte)16);
				d.W((object)g);
				d.v();
			}
			d.v();
		}

		private void WritePipeline(vsH d)
		{
			d.c("pipeline", (byte)4);
			WriteSqlStage(0, d);
			d.v();
		}

		/// <summary>
		/// The stage key is the index as text, so stage 0 is keyed "0". The stage carries the
		/// statement formatted from G with vLX.k, format "jdbc", formatVersion 1 and dialect
		/// "mongosql".
		/// </summary>
		private void WriteSqlStage(int d, vsH g)
		{
			g.c("" + d, (byte)3);
			g.c("$sql", (byte)3);
			g.c("statement", (byte)2);
			PHF formatter = PHF.E();
			formatter.S(vLX.k);
			g.W(formatter.YF(G));
			g.v();
			g.c("format", (byte)2);
			g.W("jdbc");
			g.v();
			g.c("formatVersion", (byte)16);
			g.W((object)1);
			g.v();
			g.c("dialect", (byte)2);
			g.W("mongosql");
			g.v();
			g.v();
			g.v();
		}
	}

	/// <summary>
	/// Reply reader base. The 4096-byte buffer belongs to the instance and is shared by every call
	/// on it.
	/// </summary>
	internal abstract class vLO
	{
		protected internal readonly vTL dub;

		private readonly byte[] buffer = new byte[4096];

		protected internal vLO(vTL b)
		{
			dub = b;
		}

		/// <summary>
		/// Feeds stream b to parser d, with the count from gT deciding each step: above 0, the
		/// first count bytes of the buffer go to d.NV; 0 loops again; -1 ends the loop. A parser
		/// exception becomes a yR tagged "feedData2Parser". After the loop, a false b.k() throws
		/// with f.L().t() in the message.
		/// </summary>
		protected internal void q(vHM b, vHI d, vNX f)
		{
			while (true)
			{
				int count = b.gT(buffer);
				if (count > 0)
				{
					try
					{
						d.NV(buffer, 0, count);
					}
					catch (Exception ex)
					{
						throw new yR("feedData2Parser", Ga.Ld(ex));
					}
				}
				if (-1 == count)
				{
					break;
				}
			}
			if (!b.k())
			{
				string message = "Unable to read the documents of reply message response to {0}.";
				object[] args = new object[]{f.L().t()};
				throw vTO.G(null, message, args);
			}
		}

		/// <summary>
		/// Parses the reply for code, $err and errmsg into a vHT. The b.a() value taken before
		/// parsing is passed back to b.E when no row was found, or when Ga.UG is true for both
		/// texts. Otherwise $err is thrown with the code when Ga.UG is false for it, else errmsg
		/// is.
		/// </summary>
		protected internal void q(vHM b, vNX d)
		{
			vHD errorTable = new vHT();
			string[] names = new string[3]{"code", "$err", "errmsg"};
			vNy[] paths = vNy.TT(names, names);
			vRy parser = new vRy(dub, errorTable, paths);
			int position = b.a();
			q(b, parser, d);
			if (errorTable.YA() == 0)
			{
				b.E(position);
				return;
			}
			object[] row = errorTable.gj(0);
			object code = row[0];
			string error = (string)row[1];
			string errorMessage = (string)row[2];
			if (!Ga.UG(error))
			{
				string method = "ReplyResultSet";
				string message = "Error code: [{0}] - \"{1}\".";
				object[] args = new object[2]{code, error};
				throw vTO.G(method, message, args);
			}
			if (!Ga.UG(errorMessage))
			{
				string method = "ReplyResultSet";
				string message = "Error code: [{0}] - \"{1}\".";
				object[] args = new object[2]{code, errorMessage};
				throw vTO.G(method, message, args);
			}
			b.E(position);
		}
	}

	/// <summary>
	/// Reply reader that follows a cursor: L reads the first batch on its first call, and later
	/// calls fetch the next batch while cursorReader.f() is nonzero.
	/// </summary>
	internal class vLs : vLO
	{
		private vHR connection;

		private vLM cursorReader;

		private vHM replyStream;

		public vLs(vHR b, vHM d) : base(b.U())
		{
			connection = b;
			replyStream = d;
		}

		/// <summary>
		/// Returns true after reading a batch and false once f() is 0; a call made when f() is 0
		/// sends no request.
		/// </summary>
		public bool L()
		{
			bool flag = !(cursorReader == null);
			bool result;
			if (!flag)
			{
				ReadFirstBatch();
				result = true;
			}
			else
			{
				flag = cursorReader.f() == 0;
				if (!flag)
				{
					FetchMore(cursorReader.f());
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// f and G do nothing until the first L call has created cursorReader.
		/// </summary>
		public void f(vHD b, vNy[] d)
		{
			bool flag = cursorReader != null;
			if (flag)
			{
				cursorReader.E(d, b);
			}
		}

		public void G(vHD b, vNy[] d, vNy g, vNy[] h)
		{
			bool flag = cursorReader != null;
			if (flag)
			{
				cursorReader.S(d, g, h, b);
			}
		}

		/// <summary>
		/// When Ga.WW matches the "cursors." prefix, the text from that prefix's length onward,
		/// through vkW.b, is the collection, and the database stays dsr. Otherwise the first '.'
		/// index goes to vkW.o for the database and, plus one, to vkW.b for the collection. The old
		/// reader's i() and L() values are carried into the new reader before the new reply is
		/// parsed.
		/// </summary>
		private void FetchMore(long b)
		{
			string collection = cursorReader.D();
			string database = dub.dsr;
			bool flag2 = !Ga.WW(collection, "cursors.", false);
			if (!flag2)
			{
				collection = vkW.b(collection, "cursors.".Length);
			}
			else
			{
				int num = collection.IndexOf('.');
				database = vkW.o(collection, 0, num);
				collection = vkW.b(collection, num + 1);
			}
			vHM reply = new vLc(connection).U(database, collection, b);
			vsD firstState = cursorReader.i();
			vsD secondState = cursorReader.L();
			cursorReader = gs(true);
			cursorReader.c(firstState);
			cursorReader.W(secondState);
			vNX header = vNX.E(reply);
			q(reply, cursorReader, header);
			connection.D().n(header.L().t());
		}

		/// <summary>
		/// vNW.h(vTZ.X, dub) is called before the header is read from replyStream. Here the
		/// header's L().t() goes to connection.D().n before parsing, whereas FetchMore does this
		/// after parsing.
		/// </summary>
		private void ReadFirstBatch()
		{
			vNW.h(vTZ.X, dub);
			vNX header = vNX.E(replyStream);
			connection.D().n(header.L().t());
			cursorReader = gs(true);
			q(replyStream, cursorReader, header);
		}

		/// <summary>
		/// Reader factory; because it is virtual, a subclass can supply another vLM.
		/// </summary>
		protected internal virtual vLM gs(bool b)
		{
			vLM reader = new vLM(dub);
			return reader;
		}
	}
}
