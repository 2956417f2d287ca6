/*
 * Prepares and executes the statement held by the Yh base. PrepareStatement turns the parsed
 * command into the SQL text kept in g and returns bind marker names. rk builds a flat hhJ of
 * bindings for those names (index, then a type/value list, repeated) and runs hph.a, keeping the
 * query id that Cg later passes to hph.A. Ck runs a describe through hph.f and stores describeId,
 * which rk uses to set keepMarkers. doj.Mb() and Xg() choose between sending the text as given and
 * rendering the parsed statement with hbV, which can also rewrite inserts into a MERGE.
 */
using System;
using System.Security;

namespace owo230N {
internal class hlV : Yh {
	/// <summary>
	/// The SQL text sent to the server; PrepareStatement rewrites it on each call, Ck and Cg read
	/// it, and hlC also assigns it.
	/// </summary>
	protected internal string g;
	/// <summary>
	/// Set by each rk call from the result set's K(); until the first rk it is null, so an earlier
	/// Cg passes null.
	/// </summary>
	private string queryId = null;
	/// <summary>
	/// Set only by Ck from the describe result; rk derives keepMarkers from it and passes it to
	/// hph.a.
	/// </summary>
	private string describeId;

	/// <summary>
	/// Constructor-time command text; PrepareStatement falls back to it for a gmV.f hbY statement
	/// when neither Mb nor Xg holds.
	/// </summary>
	private string originalSql;

	protected internal Af doj;

	public hlV(Af properties, reA command) : base(properties, command) {
		doj = properties;
		this.originalSql = command.i().It();
	}

	/// <summary>
	/// Prepares with keepMarkers true and an empty reV, then describes g. An hle result stores its
	/// B() as describeId and returns an reK built from LM() and O(); any other result returns null
	/// and leaves describeId unchanged.
	/// </summary>
	public reK Ck() {
		PrepareStatement(true, new reV());
		dU result = hph.f(this.g, doj, null, null, null, true, null);
		if (result is hle) {
			hle resultSet = (hle)result;
			describeId = resultSet.B();
			reK h = new reK(rer.W(resultSet.LM()), resultSet.O());
			return h;
		}
		return null;
	}

	public virtual dU rk(reV parameters, int mode) {
		string[] names = PrepareStatement(!OK.ip(describeId), parameters);
		gYb statement = Xv().i().Ij();
		gmV statementType = Xv().i().IY();

		bool useAsync;
		// Mode d (16) forces synchronous execution; any other mode reads the useasyncquery
		// property, which defaults to false.
		if (mode == hlV.d) {
			useAsync = false;
		} else {
			useAsync = doj.hw("useasyncquery",false);
		}

		hhJ bindings = null;
		// With names and parameters, Mb or Xg forces untyped ANY bindings, gmV.h and gmV.i bind by
		// name, and the rest look up column types. With no names, only a gmV.e call binds, by
		// position; otherwise bindings stay null.
		if (statementType != gmV.f) {
			if (names != null && parameters != null) {
				if (!doj.Mb() && !this.Xg()) {
					if (statementType == gmV.h || statementType == gmV.i) {
						bindings = BuildNamedBindings(names, parameters);
					} else {
						bindings = BuildColumnBindings(statement, names, parameters);
					}
				} else {
					bindings = BuildUntypedBindings(names, parameters);
				}
			} else if (statementType == gmV.e) {
				bindings = BuildProcedureBindings(parameters);
			}

			// The cast requires hph.a to return an hle here.
			hle statementResultSet = (hle) hph.a(this.g, doj, bindings, null, null, false, describeId, useAsync);
			queryId = statementResultSet.K();
			return statementResultSet;
		} else if (doj.Mb() || this.Xg()) {
			// An unknown (gmV.f) statement reaches this line only in Mb or Xg mode, and bindings
			// is still null, so no parameters are sent with it.
			hle statementResultSet = (hle) hph.a(this.g, doj, bindings, null, null, false, describeId, useAsync);
			queryId = statementResultSet.K();
			return statementResultSet;
		} else {
			throw new hwV("Unknown statement.");
		}
	}

	public void Cg() {
		hph.A(queryId, this.g, doj);
	}

	/// <summary>
	/// Sets g and returns marker names, or null when none are collected. Mb mode may rewrite gmV.b
	/// through hlS and takes names from hpr. Xg-only mode uses the raw text and returns no names.
	/// The default path renders the parsed statement with hbV and takes names from it.
	/// </summary>
	private string[] PrepareStatement(bool keepMarkers, reV parameters) {
		string[] names = null;
		gYb statement = null;
		gmV statementType = gmV.f;

		if (doj.Mb()) {
			if (Xg()) {
				statement = Xv().i().Ij();
				statementType = Xv().i().IY();
				// A gmV.b statement whose MF() table passes GX is rewritten by hlS, then rendered
				// back to text.
				if (statement != null && statementType == gmV.b && statement.MF() != null && statement.MF().GX()) {
				   hlS rewriter = new hlS();
				   gAT command = (gAT)Xv().i().MC();
				   rewriter.Lo(command);
				   statement = command.Ij();
				   hbV c = new hbV();
				   c.KO(hbO.R);
				   this.g = c.KE(statement);
				   // When the statement has more markers than parameters, each slot is realigned
				   // to its marker name, comparing OK.ij(..., '@') forms. A mismatched or missing
				   // slot gets the G() of the parameter found by name, or of the previous one.
				   // Example: markers @a, @b, @a with parameters [@a, @b]; slots 0 and 1 match,
				   // and slot 2 is set from @a.
				   if (parameters != null && statement.K().m() > parameters.m()) {
					gfg<gmO> values = statement.K();
					int count = values.m();
					for (int i = 0; i < count; i++) {
						gmO value = values.D(i);
						if (i < parameters.m()) {
							if (!OK.Ao(OK.ij(value.R(), '@'), OK.ij(parameters.D(i).c(), '@'))) {
								req match = FindParameter(parameters, value.R());
								match = (match == null ? parameters.D(i - 1) : match);
								parameters.K(i, (req)match.G());
							}
						} else {
							req match = FindParameter(parameters, value.R());
							match = (match == null ? parameters.D(i - 1) : match);
							parameters.K(i, (req)match.G());
						}
					}
				   }
				} else {
					this.g = Xv().i().It();
				}
			} else {
				this.g = Xv().i().It();
			}
			// hpr runs only when parameters exist; it supplies the text that replaces g (S()), the
			// marker count (B()) and each name (B(j)).
			if (parameters != null && parameters.m() > 0) {
			    hpr dSRtoGet = new hpr(this.g);
			    this.g = dSRtoGet.S();
			    int count = dSRtoGet.B();
			    names = new string[count];
				for (int j = 0; j < count; j++) {
					names[j] = dSRtoGet.B(j);
				}
			}
		} else if (Xg()) {
			this.g = Xv().i().It();
		} else {
			statement = Xv().i().Ij();
			statementType = Xv().i().IY();
			// Only statements other than gmV.b are checked for temporary tables and considered for
			// the merge rewrite.
			if (statementType != gmV.b) {
				gAV displayTableCommand = null;

				gAT command = Xv().i();
				// gmV.c, gmV.g and gmV.d each expose the target table through a different
				// accessor; any other type leaves it null and skips the check.
				if (statementType == gmV.c) {
					displayTableCommand = command.jd().c();
				} else if (statementType == gmV.g) {
					displayTableCommand = command.jh().O();
				} else if (statementType == gmV.d) {
					displayTableCommand = command.Iz().e();
				}
				if (displayTableCommand != null) {
					CheckTemporaryTable(displayTableCommand);
				}
				// With mergeinsert on, a gmV.c statement is replaced by BuildMerge's output;
				// statementType stays gmV.c, so it is still rendered through c2 and yields names.
				if (statementType == gmV.c && doj.hw("mergeinsert", false)) {
					statement = BuildMerge(keepMarkers, Xv().i().jd(), parameters);
				}
			}

			hbV c2 = new hbV();
			c2.KO(hbO.R);
			// A call is rebuilt by BuildCallStatement and returns no names. A gmV.f hbY statement
			// reverts to originalSql, and any other gmV.f statement leaves g unchanged.
			if (statementType == gmV.e) {
				string tableName = Xv().i().It();
				this.g = BuildCallStatement(tableName, parameters);
			} else if (statementType == gmV.f) {
				if (statement is hbY) {
					this.g = this.originalSql;
				}
			} else {
				this.g = c2.KE(statement);
				names = c2.D();
			}
		}

		return names;
	}

	/// <summary>
	/// Positional bindings for a call: only parameters whose P() is 0 or 2 are bound, numbered from
	/// 1. Example: directions 0, 1, 2 give entries 1 and 2 from the first and third parameters,
	/// matching BuildCallStatement's markers.
	/// </summary>
	private hhJ BuildProcedureBindings(reV parameters) {
		int index = 1;
		hhJ list = new hhJ();
		for (int m = 0; m < parameters.m(); m++) {
			req parameter = parameters.D(m);
			int direction = parameter.P();
			if (direction != 0 && direction != 2) {
				continue;
			}

			hhJ son = new hhJ();
			string type = hph.W(parameter.J(), this.doj.Ln("_persist_client_timestamp_mapping"));
			// A null value overrides the mapped type with ANY and sends an hpw in place of a
			// value; the other builders below follow the same rule.
			if (parameter.D() == null) {
				type = "ANY";
			}

			son.Add("type");
			son.Add(type);
			son.Add("value");
			if (parameter.D() == null) {
				son.Add(new hpw());
			} else {
				son.Add(hph.D(type, parameter, this.doj));
			}
			list.Add(OK.Az(index));
			list.Add(son);
			index++;
		}
		return list;
	}

	/// <summary>
	/// Binds each name to the parameter mp.S finds for it. A name with no parameter is skipped
	/// without using up an index, so names [a, x, b] without x number a as 1 and b as 2.
	/// </summary>
	private hhJ BuildNamedBindings(string[] names, reV parameters) {
		int index = 1;
		hhJ list = new hhJ();

		for (int n = 0; n < names.Length; ++n) {
			hhJ son = new hhJ();
			string s = names[n];
			req rr = mp.S(parameters, s);
			if (rr == null) {
				continue;
			}

			string type = hph.W(rr.J(), this.doj.Ln("_persist_client_timestamp_mapping"));
			if (rr.D() == null) {
				type = "ANY";
			}

			son.Add("type");
			son.Add(type);
			son.Add("value");
			if (rr.D() == null) {
				son.Add(new hpw());
			} else {
				son.Add(hph.D(type, rr, this.doj));
			}

			list.Add(OK.Az(index));
			list.Add(son);
			++index;
		}

		return list;
	}

	/// <summary>
	/// Every name gets an entry numbered o + 1 and must resolve through mp.S to a parameter. Where
	/// hAC.c ties the name to a column, that column's sf_bindingtype can replace the parameter's
	/// mapped type.
	/// </summary>
	private hhJ BuildColumnBindings(gYb statement, string[] names, reV parameters) {
		hhJ bindings = new hhJ();
		rVp<string, lV> tables = null;

		for (int o = 0; o < names.Length; ++o) {
			hhJ son = new hhJ();
			string s = names[o];
			gfJ column = hAC.c(statement, s);
			if (column == null) {
				req rr = mp.S(parameters, s);
				string type = hph.W(rr.J(), this.doj.Ln("_persist_client_timestamp_mapping"));
				// For a name with no column, the parameter's mapped type is used unless the value
				// is null or OK.ip(type) holds, in which case ANY is used.
				if (rr.D() != null && !OK.ip(type)) {
					son.Add("type");
					son.Add(type);
					son.Add("value");
					if (rr.D() == null) {
						son.Add(new hpw());
					} else {
						son.Add(hph.D(type, rr, this.doj));
					}
				} else {
					type = "ANY";
					son.Add("type");
					son.Add(type);
					son.Add("value");
					if (rr.D() == null) {
						son.Add(new hpw());
					} else {
						son.Add(hph.D(type, rr, this.doj));
					}
				}
			} else {
				req rr = mp.S(parameters, s);
				string type = hph.W(rr.J(), this.doj.Ln("_persist_client_timestamp_mapping"));
				if (column != null) {
					string tableName = null;
					if (column != null) {
						tableName = column.S();
					}

					// A column without its own table name takes the statement's m() table.
					if (OK.ip(tableName)) {
						tableName = statement.m();
					}

					// Table metadata is loaded once per call, on the first column that needs it,
					// and looked up by lower-cased name; on a miss the parameter's mapped type is
					// kept.
					if (tables == null) {
						tables = this.doj.LY(statement);
					}

					if (tables.ContainsKey(tableName.ToLower())) {
						lV table = tables.V(tableName.ToLower());
						gZS columnInfo = table.G(column.c());
						type = columnInfo.rF("sf_bindingtype");
					}
				}

				if (rr.D() == null) {
					type = "ANY";
				}

				son.Add("type");
				son.Add(type);
				son.Add("value");
				if (rr.D() == null) {
					son.Add(new hpw());
				} else {
					son.Add(hph.D(type, rr, this.doj));
				}
			}

			bindings.Add(OK.Az(o + 1));
			bindings.Add(son);
		}

		return bindings;
	}

	/// <summary>
	/// Every entry is typed ANY with text from hph.y, or the literal "null" when that returns null.
	/// A name mp.S cannot find but OK.AV accepts is read by OK.Ax as a 1-based position, so a
	/// result of 2 takes parameters.D(1). A name that resolves to nothing throws "not set".
	/// </summary>
	private hhJ BuildUntypedBindings(string[] names, reV parameters) {
		hhJ bindings = new hhJ();

		for (int k = 0; k < names.Length; ++k) {
			string name = names[k];
			req parameter = mp.S(parameters, name);
			if (parameter == null && OK.AV(names[k])) {
				int position = OK.Ax(name, -1);
				if (position > 0) {
					parameter = parameters.D(position - 1);
				}
			}

			if (parameter == null) {
				throw new IT("CoreException", OK.pW("Bind variable '{0}' not set.", new string[] { names[k] }));
			}

			hhJ son = new hhJ();
			son.Add("type");
			son.Add("ANY");
			son.Add("value");
			if (parameter.D() == null) {
				son.Add(new hpw());
			} else {
				string t = hph.y(parameter.J(), parameter, this.doj);
				son.Add(t == null ? "null" : t);
			}

			bindings.Add(OK.Az(k + 1));
			bindings.Add(son);
		}

		return bindings;
	}

	/// <summary>
	/// Builds a MERGE into the insert's table, aliased Target, using a one-row Source query made
	/// from the key columns. It joins on equal keys, inserts all columns and updates the non-key
	/// ones. Keys are the columns whose metadata MB() holds, and at least one is required.
	/// </summary>
	private gYb BuildMerge(bool keepMarkers, gbT merge, reV parameters) {
		gAX table = merge.MF();
		gfg<gfJ> columns = merge.ME();
		gfg<gfJ> updateColumns = new gfg<gfJ>();
		gfg<gfJ> insertColumns = new gfg<gfJ>();
		gfg<gfJ> keyColumns = new gfg<gfJ>();
		gAX target = new gAX(table.G(), table.O(), table.B(), "Target", table.A(), table.W(), table.Q(), table.K(), table.V(), table.e());
		// Without a column list, metadata columns pair by index with row 0 of G(), so row 0 needs
		// at least metadata.y() values; later rows are not read.
		if (columns.m() == 0) {
			gAX source = merge.MF();
			lV metadata = mp.u(this.XY(), source.G(), source.O(), source.B());
			gfg<gfN[]> rows = merge.G();

			for (int ab = 0 ; ab < metadata.y() ; ab++) {
				gZS columnInfo = ((pr<gZS>)metadata).u(ab);
				gfJ column = new gbN(target , columnInfo.A() , rows.D(0)[ab]);
				gmO value = null;
				// A marker column keeps its marker when keepMarkers is set; otherwise its
				// parameter is bound now as a gmK.E value converted with sf_bindingtype. A
				// non-marker column wraps its expression's IU().
				if (column.In()) {
					if (keepMarkers) {
						value = (gmO) column.IX();
					} else {
						req parameter = mp.S(parameters, ((gbN)column).K());
						value = new gmO(gmK.E, hph.D(columnInfo.rF("sf_bindingtype"), parameter, this.doj));
					}
				}
				else {
					value = new gmO(column.IX().IU());
				}

				if (columnInfo.MB()) {
					keyColumns.Add(column);
				} else {
					updateColumns.Add(new gbN(target, column.c(), (gfN) value));
				}

				insertColumns.Add(new gbN(target, column.c(), (gfN) value));
			}
		} else {
			// With a column list, any column missing from the metadata is left out of every list,
			// keys included.
			lV metadata = mp.u(this.XY(), table.G(), table.O(), table.B());
			for (int ab = 0 ; ab < columns.m() ; ab++) {
				gfJ column = columns.D(ab);
				gZS columnInfo = metadata.V(column.c());
				if (columnInfo == null) {
					continue;
				}

				gmO value = null;
				if (column.In()) {
					if (keepMarkers) {
						value = (gmO) column.IX();
					} else {
						req parameter = mp.S(parameters, ((gbN)column).K());
						value = new gmO(gmK.E, hph.D(columnInfo.rF("sf_bindingtype"), parameter, this.doj));
					}
				}
				else {
					value = new gmO(column.IX().IU());
				}

				if (columnInfo.MB()) {
					keyColumns.Add(column);
				} else {
					updateColumns.Add(new gbN(target, column.c(), (gfN) value));
				}

				insertColumns.Add(new gbN(target, column.c(), (gfN) value));
			}
		}

		if (keyColumns.m() == 0) {
			throw new IT("CoreException", "The primary was required for Merge statement.");
		}

		gfg<gfJ> keyValues = new gfg<gfJ>();
		for (int j = 0; j < keyColumns.m(); j++) {
			gfJ key = keyColumns.D(j);
			// Key values feed the Source query: a marker whose Ih() holds becomes a gmO over its
			// IU(), and with keepMarkers off every key uses IU().
			if (keepMarkers) {
				gmO marker = (gmO)key.IX();
				if (marker.Ih()) {
					keyValues.Add(new gfb(key.c(), new gmO(key.IX().IU())));
				} else {
					keyValues.Add(new gfb(key.c(), marker));
				}
			} else {
				keyValues.Add(new gfb(key.c(), new gmO(key.IX().IU())));
			}
		}

		gAY sourceQuery = new gAY(keyValues, null, null, null, null, false, null, null, false, null, null, false, null);
		gAX sourceTable = new gAX(sourceQuery, "Source");
		gbN firstKey = (gbN)keyColumns.D(0);
		// For keys k1 and k2 the condition is (Target.k1 = Source.k1) And (Target.k2 = Source.k2),
		// built left to right.
		gfq condition = new gfS(new gbN(target, firstKey.c()), gSm.EQ, new gbN(sourceTable, firstKey.c()));
		for (int i = 1 ; i < keyColumns.m() ; i++) {
			gbN nextKey = (gbN)keyColumns.D(i);
			condition = new gfV(condition, gbf.And, new gfS(new gbN(target, nextKey.c()), gSm.EQ, new gbN(sourceTable, nextKey.c())));
		}

		gfg<gbA> actions = new gfg<gbA>();
		actions.Add(new gbX(insertColumns));
		actions.Add(new gbl(updateColumns));
		gbp mergeStatement = new gbp(null);
		mergeStatement.ra(target);
		mergeStatement.R(sourceTable);
		mergeStatement.f(condition);
		mergeStatement.H(actions);
		return mergeStatement;
	}

	/// <summary>
	/// Writes CALL name (?, ...) with one marker per parameter whose P() is 0 or 2, so directions
	/// 0, 1, 2 give two markers in line with BuildProcedureBindings.
	/// </summary>
	private string BuildCallStatement(string procedureName, reV parameters) {
		gAX parsed = gUd.f(new gAZ(procedureName));
		gAX procedure = new gAX(parsed.G(), parsed.O(), parsed.B());
		gYX builder = new hbV();
		hhb markers = new hhb();
		hhb sql = new hhb();

		sql.kE("CALL ").kE(builder.KX(procedure)).kE(" (");

		for (int i = 0; i < parameters.m(); i++) {
			req parameter = parameters.D(i);
			int p = parameter.P();
			if (p != 0 && p != 2) {
				continue;
			}

			// The separator goes before every marker except the first one written, so skipped
			// parameters leave no stray ", ".
			if (markers.ToString().Length > 0) {
				markers.kE(", ");
			}
			markers.kE("?");
		}

		sql.kE(markers.ToString()).kE(")");
		return sql.ToString();
	}

	/// <summary>
	/// Throws when gmw.S accepts the target table's B(); a null command or null table passes.
	/// </summary>
	private void CheckTemporaryTable(gAV command) {
		if (command == null) {
			return;
		} else {
			gAX table = command.MF();
			if (table == null || !gmw.S(table.B())) {
				return;
			} else {
				throw new IT("CoreException", "Temporary table functionality is disabled with Arrow support. Please set Other='EnableArrow=False;' in the connection to use this feature.");
			}
		}
	}

	/// <summary>
	/// Returns the first parameter whose c() matches name after both pass through OK.ij(..., '@').
	/// It returns null for a null or empty parameter list or a null name, and the iterator is
	/// disposed even on an early return.
	/// </summary>
	private req FindParameter(reV parameters, string name) {
		req parameter;
		if (parameters != null && parameters.m() != 0) {
			if (name == null) {
				return null;
			} else {
				gfh<req> iterator = parameters.T();
				try {
					while (iterator.MoveNext()) {
						parameter = iterator.Current;
						if (OK.Ao(OK.ij(parameter.c(), '@'), OK.ij(name, '@'))) {
							return parameter;
						}
					}
				} finally {
					if (iterator != null) {
						((IDisposable) iterator).Dispose();
					}
				}
				return null;
			}
		} else {
			return null;
		}
	}

	/// <summary>
	/// The mode value that makes rk skip asynchronous execution.
	/// </summary>
	public static readonly int d = 16;
}
}
