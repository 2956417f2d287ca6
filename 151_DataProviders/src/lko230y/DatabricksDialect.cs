/*
 * Parses and renders SQL for one dialect. OZ looks at a statement's first token and, for certain
 * CREATE, REPLACE, MERGE, UPDATE and USE forms, builds a statement object; for anything else it
 * returns null. KT parses an ALTER action into an Fwn, FwO, Fcs or Fcn. KL writes such actions
 * back as text, with FormatColumn and the quoting field shaping each column. KN and ParseColumn
 * read column definitions, and ALTER actions not handled here go to the base cF.
 */
using lko230y;
using System;

namespace lko230y
{
	internal class DatabricksDialect : cF
	{
		/// <summary>
		/// Each column and table name that KL and FormatColumn write passes through this quoting,
		/// via Fii.B and c() or an FcU writer.
		/// </summary>
		private FcJ quoting = xFY.R;

		private static string[] typeNames = new string[]
		{
			"TINYINT",
			"SMALLINT",
			"INT",
			"BIGINT",
			"DECIMAL",
			"Numeric",
			"FLOAT",
			"DOUBLE",
			"DATE",
			"TIMESTAMP",
			"BINARY",
			"BOOLEAN",
			"INTERVAL",
			"STRING"
		};

		/// <summary>
		/// Returns null for any statement it does not take over, including one whose first token
		/// has a non-zero cqd, so callers must handle null; an unknown CREATE kind throws instead.
		/// </summary>
		public override FcE OZ(FDQ parser)
		{
			FcE result = null;
			FDc first = parser.k();
			bool target = !(first.cqd == 0);
			if (!target)
			{
				target = !aE.Fh(first.cqe, "CREATE");
				if (!target)
				{
					// The first e() result is the CREATE token itself and is dropped; the second
					// is the kind that picks the branch.
					parser.e();
					FDc kind = parser.e();
					target = !kind.F("TABLE");
					if (!target)
					{
						result = new xFJ(parser, this, false, false);
					}
					else
					{
						target = !kind.F("VIEW");
						if (!target)
						{
							result = new xFx(parser, this, false, false, false);
						}
						else
						{
							target = !kind.F("EXTERNAL");
							if (!target)
							{
								parser.I("TABLE");
								result = new xFJ(parser, this, false, true);
							}
							else
							{
								target = !kind.F("TEMPORARY") && !kind.F("TEMP");
								if (!target)
								{
									parser.I("VIEW");
									result = new xFx(parser, this, false, true, false);
								}
								else
								{
									// A GLOBAL not followed by TEMPORARY or TEMP matches no branch
									// and leaves result null.
									target = !kind.F("GLOBAL");
									FDc next;
									if (!target)
									{
										next = parser.e();
										target = !next.F("TEMPORARY") && !next.F("TEMP");
										if (!target)
										{
											parser.I("VIEW");
											result = new xFx(parser, this, false, true, true);
										}
									}
									else
									{
										target = !kind.F("OR");
										if (!target)
										{
											// After OR, REPLACE goes to I(), and the next token
											// repeats the TABLE, VIEW, TEMPORARY and GLOBAL checks
											// with the first xFJ or xFx flag set to true.
											parser.I("REPLACE");
											kind = parser.e();
											target = !kind.F("TABLE");
											if (!target)
											{
												result = new xFJ(parser, this, true, false);
											}
											else
											{
												target = !kind.F("VIEW");
												if (!target)
												{
													result = new xFx(parser, this, true, false, false);
												}
												else
												{
													target = !kind.F("TEMPORARY") && !kind.F("TEMP");
													if (!target)
													{
														parser.I("VIEW");
														result = new xFx(parser, this, true, true, false);
													}
													else
													{
														target = !kind.F("GLOBAL");
														if (!target)
														{
															next = parser.e();
															target = !next.F("TEMPORARY") && !next.F("TEMP");
															if (!target)
															{
																parser.I("VIEW");
																result = new xFx(parser, this, true, true, true);
															}
														}
													}
												}
											}
										}
										else
										{
											target = !kind.F("SCHEMA");
											if (!target)
											{
												parser.y(0);
												result = new FQG(parser, this);
											}
											else
											{
												// Any other CREATE kind, for example CREATE
												// FUNCTION, throws with that token's cqe text in the
												// message.
												throw new Exception("Unsupported CREATE statement type: " + kind.cqe);
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// A statement opening with REPLACE must continue with TABLE and is built like
					// CREATE OR REPLACE TABLE, with the flags true and false.
					target = !aE.Fh(first.cqe, "REPLACE");
					if (!target)
					{
						parser.e();
						parser.I("TABLE");
						result = new xFJ(parser, this, true, false);
					}
					else
					{
						target = !aE.Fh(first.cqe, "MERGE");
						if (!target)
						{
							// Any exception from the parsing constructor is swallowed; an FVw
							// built without the parser gets "ParseFailed" added to its F()
							// instead.
							try
							{
								result = new FVw(parser, this);
							}
							catch (Exception)
							{
								result = new FVw(this);
								result.F().Add("ParseFailed");
							}
							// Both outcomes then call e() until X() is true, so the remaining
							// tokens are taken and dropped.
							while (!parser.X())
							{
								parser.e();
							}
						}
						else
						{
							target = !aE.Fh(first.cqe, "UPDATE");
							if (!target)
							{
								parser.e();
								bool hasExists = false;
								// Only the token right after the first WHERE matters. UPDATE t SET
								// a = 1 WHERE EXISTS (SELECT 1) sets hasExists, and WHERE a = 2
								// clears it; with no WHERE, the loop ends when X() is true and
								// hasExists stays false.
								while (!parser.X())
								{
									FDc clause = parser.e();
									target = !clause.F("WHERE");
									if (!target)
									{
										clause = parser.e();
										target = !clause.F("EXISTS");
										if (!target)
										{
											hasExists = true;
										}
										else
										{
											hasExists = false;
										}
										break;
									}
								}
								// Only the EXISTS form is taken over, as an FDD tagged
								// "ParseFailed" with the rest of the tokens dropped; other UPDATEs
								// call y(0) and return null.
								target = !hasExists;
								if (!target)
								{
									result = new FDD(this);
									result.F().Add("ParseFailed");
									while (!parser.X())
									{
										parser.e();
									}
								}
								else
								{
									parser.y(0);
								}
							}
							else
							{
								target = !aE.Fh(first.cqe, "USE");
								if (!target)
								{
									parser.e();
									// Only USE CATALOG name yields an xFG carrying the name's cqe.
									// USE followed by anything else, or a name token that is the
									// same object as FDc.i, falls through to y(0) and null.
									FDc catalog = parser.e();
									target = !catalog.F("CATALOG");
									if (!target)
									{
										catalog = parser.e();
										target = (object)catalog == (object)FDc.i;
										if (!target)
										{
											result = new xFG(this, catalog.cqe);
											while (!parser.X())
											{
												parser.e();
											}
											// The early return skips the y(0) below, which runs
											// only on the paths that return null.
											return result;
										}
									}
									parser.y(0);
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override FcZ KN(FDQ parser)
		{
			// Columns get the FmJ.CJ parse; a trailing COMMENT keyword and the token after it are
			// taken by two e() calls and not kept on the returned column.
			FcZ column = FmJ.CJ(parser, this);
			FDc token = parser.k();
			bool target = !token.F("COMMENT");
			if (!target)
			{
				parser.e();
				parser.e();
			}
			return column;
		}

		public override string KL(FwJ action)
		{
			// Only Fwx actions are rendered here; everything else, and any Fwx kind other than
			// Fca.I, J, K or L, goes to base.KL.
			Fwx columnAction = action as Fwx;
			bool target = !(columnAction != null);
			string result;
			if (!target)
			{
				FcD<FcZ> columns = columnAction.G();
				Fca kind = columnAction.m();
				target = !(kind == Fca.I);
				if (!target)
				{
					JJE builder = new JJE();
					int count = columns.h();
					// One column gives " ADD COLUMN (c)", several give " ADD COLUMNS (a, b, c)",
					// and zero throws YO; the closing parenthesis is added after both branches.
					target = !(count == 1);
					if (!target)
					{
						builder.CM(" ADD COLUMN (");
						builder.CM(this.FormatColumn(columns.m(0), kind));
					}
					else
					{
						target = count <= 1;
						if (!target)
						{
							builder.CM(" ADD COLUMNS (");
							for (int i = 0; i < count; i++)
							{
								builder.CM(this.FormatColumn(columns.m(i), kind));
								// With three columns the separator follows i = 0 and i = 1 but not
								// i = 2, since that is count - 1.
								target = i >= count - 1;
								if (!target)
								{
									builder.CM(", ");
								}
							}
						}
						else
						{
							throw new YO("DatabricksDialect", "Alter column action must have one or more column definitions.");
						}
					}
					builder.CM(")");
					result = builder.ToString();
				}
				else
				{
					target = !(columnAction.m() == Fca.J);
					if (!target)
					{
						// CHANGE COLUMN renders exactly one column, as its name plus SET or DROP
						// NOT NULL from FormatColumn; any other count throws YO.
						target = !(columns.h() == 1);
						if (!target)
						{
							JJE builder = new JJE();
							builder.CM(" CHANGE COLUMN ");
							builder.CM(this.FormatColumn(columns.m(0), kind));
							result = builder.ToString();
						}
						else
						{
							throw new YO("DatabricksDialect", "Alter column action must have one column definition.");
						}
					}
					else
					{
						target = !(kind == Fca.K);
						if (!target)
						{
							// The cast throws InvalidCastException unless the action is an Fcn,
							// the type KT returns for RENAME COLUMN; its R() and F() supply the
							// two names, each quoted.
							Fcn rename = (Fcn)columnAction;
							JJE builder = new JJE();
							builder.CM(" RENAME COLUMN ");
							builder.CM(this.quoting.c(Fii.B(rename.R().R(), this.quoting)));
							builder.CM(" TO ").CM(this.quoting.c(Fii.B(rename.F().R(), this.quoting)));
							result = builder.ToString();
						}
						else
						{
							target = !(kind == Fca.L);
							if (!target)
							{
								Fcs renameTable = (Fcs)columnAction;
								JJE builder = new JJE();
								builder.CM(" RENAME TO ");
								// The target from renameTable.R() is rendered by an FcU writer
								// that was given the same quoting through gg().
								FcU writer = FcU.y();
								writer.gg(this.quoting);
								builder.CM(writer.gA(renameTable.R()));
								result = builder.ToString();
							}
							else
							{
								result = base.KL(action);
							}
						}
					}
				}
			}
			else
			{
				result = base.KL(action);
			}
			return result;
		}

		/// <summary>
		/// Writes the quoted column name, then either the type text from Fwh.e(J, F, B) for Fca.I
		/// or a nullability clause for Fca.J; other kinds give only the name.
		/// </summary>
		private string FormatColumn(FcZ column, Fca kind)
		{
			JJE builder = new JJE();
			builder.CM(this.quoting.c(Fii.B(column.cng, this.quoting)));
			string result;
			bool target = !(kind == Fca.I);
			if (!target)
			{
				builder.CM(" ").CM(Fwh.e(column.J, column.F, column.B));
			}
			target = !(kind == Fca.J);
			if (!target)
			{
				// This mirrors ParseColumn, which stores cnh = !isSet: a parsed SET NOT NULL
				// leaves cnh false and is written back as SET NOT NULL, and DROP NOT NULL
				// round-trips the same way.
				target = !column.cnh;
				if (!target)
				{
					builder.CM(" DROP NOT NULL");
				}
				else
				{
					builder.CM(" SET NOT NULL");
				}
			}
			result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Reads an ALTER action from the current token. ADD COLUMN(S) (...) becomes an Fwn, CHANGE
		/// or ALTER COLUMN an FwO with one column, RENAME TO an Fcs, and RENAME COLUMN old TO new
		/// an Fcn; other tokens go to base.KT.
		/// </summary>
		public override FwJ KT(FDQ parser)
		{
			FDc token = parser.k();
			FcD<FcZ> columns;
			bool target = !token.F("ADD");
			FwJ result;
			if (!target)
			{
				columns = new FcD<FcZ>();
				parser.e();
				token = parser.k();
				// ADD without COLUMN or COLUMNS throws YO naming the token.
				target = !token.F("COLUMN") && !token.F("COLUMNS");
				if (!target)
				{
					parser.e();
					parser.I("(");
					// Reads a column, takes a following comma and repeats while X() is false; a
					// column not followed by a comma ends the list, so (a INT, b STRING) yields
					// two columns before I(")").
					do
					{
						columns.Add(this.ParseColumn(parser, Fca.I));
						target = !parser.k().F(",");
						if (!target)
						{
							parser.e();
						}
						else
						{
							break;
						}
						target = !parser.X();
					}
					while (target);
				}
				else
				{
					throw new YO("DatabricksDialect", "Unsupported type of ALTER action: ADD " + token.ToString());
				}
				parser.I(")");
				result = new Fwn(columns, false, false);
			}
			else
			{
				target = !token.F("CHANGE") && !token.F("ALTER");
				if (!target)
				{
					parser.e();
					token = parser.k();
					target = !token.F("COLUMN");
					if (!target)
					{
						parser.e();
						columns = new FcD<FcZ>();
						columns.Add(this.ParseColumn(parser, Fca.J));
						result = new FwO(columns);
					}
					else
					{
						throw new YO("DatabricksDialect", "Unsupported type of ALTER action: CHANGE " + token.ToString());
					}
				}
				else
				{
					target = !token.F("RENAME");
					if (!target)
					{
						parser.e();
						token = parser.k();
						target = !token.F("TO");
						if (!target)
						{
							parser.e();
							FDU table = FmJ.z(parser, this);
							// The new FDU is built from table.d(), table.U() and table.m(), with
							// m() passed for both of the last two arguments.
							return new Fcs(new FDU(table.d(), table.U(), table.m(), table.m()));
						}
						target = !token.F("COLUMN");
						if (!target)
						{
							parser.e();
							FQl current = FmJ.CR(parser, this);
							parser.I("TO");
							token = parser.e();
							string newName = Fwh.m(token, this);
							return new Fcn(current, new FQl(newName));
						}
					}
					// A RENAME followed by neither TO nor COLUMN reaches base.KT with the RENAME
					// token already taken by e().
					result = base.KT(parser);
				}
			}
			return result;
		}

		/// <summary>
		/// Reads a column name through Fwh.m. For Fca.I it then reads a type; for Fca.J it reads an
		/// optional SET or DROP NOT NULL into cnh.
		/// </summary>
		private FcZ ParseColumn(FDQ parser, Fca kind)
		{
			FDc token = parser.e();
			FcZ column = new FcZ();
			column.cng = Fwh.m(token, this);
			bool target = !(kind == Fca.I);
			if (!target)
			{
				FwU type = Fwh.e(parser, null);
				column.J = type.R();
				// The type's F() array fills F only when it has at least one entry and B only when
				// it has at least two; an empty array leaves both as new FcZ() set them.
				target = type.F().Length < 1;
				if (!target)
				{
					column.F = type.F()[0];
				}
				target = type.F().Length < 2;
				if (!target)
				{
					column.B = type.F()[1];
				}
			}
			target = !(kind == Fca.J);
			if (!target)
			{
				token = parser.k();
				target = !token.F("SET") && !token.F("DROP");
				if (!target)
				{
					// SET or DROP is taken even when NOT does not follow, and in that case cnh
					// keeps the value new FcZ() gave it.
					bool isSet = token.F("SET") ? true : false;
					parser.e();
					token = parser.k();
					target = !token.F("NOT");
					if (!target)
					{
						parser.e();
						parser.I("NULL");
						column.cnh = !isSet;
					}
				}
			}
			return column;
		}
	}
}
