/*
 * Prepares a statement over the connection dcd and runs it. PrepareSql turns the parsed statement
 * into the SQL text kept in c and returns the names of its bind markers. The Bind* methods turn
 * the caller's values into position/binding pairs, which Jd sends through GdW.u. a() sends the SQL
 * once through GdW.p to get the result schema and keeps the returned statement handle. q() passes
 * the last result id to GdW.s. Which rewrite PrepareSql applies, and which binder Jd picks,
 * depends on dcd.at(), cc() and the statement type.
 */
using System;

namespace EvdeFen.ODBCm.Snowflake
{
	internal class GTG : LC
	{
		/// <summary>
		/// SQL text to send. It is written by PrepareSql (and by GTh) and read by a, Jd and q.
		/// </summary>
		protected internal string c;
		/// <summary>
		/// Id taken from the last Jd response; q only has a target after Jd has run.
		/// </summary>
		private string resultId;
		/// <summary>
		/// Set only by a(). Jd derives its prepared flag for PrepareSql from it and passes it to
		/// GdW.u.
		/// </summary>
		private string statementHandle;
		/// <summary>
		/// Captured at construction; PrepareSql uses it when a statement of Unknown type parses to
		/// GLp.
		/// </summary>
		private string originalSql;
		/// <summary>
		/// Built only for SELECT when dcd.at() and cc() are both false; otherwise it stays null,
		/// which sends BindColumnParameters down its value-type path.
		/// </summary>
		private XEh analyzer;
		private GTI columnRewriter;
		protected internal dG dcd;
		/// <summary>
		/// Both collectors are registered on analyzer before analyzer.h() runs.
		/// </summary>
		private GTU comparisonCollector;
		private GTA columnCollector;

		public GTG(dG connection, XsB statement) : base(connection, statement)
		{
			this.dcd = connection;
			this.originalSql = statement.k().o();
		}

		/// <summary>
		/// Prepares with prepared=true and an empty parameter set, then sends c through GdW.p. On a
		/// GFL reply it keeps the handle and builds the schema from response.Xl() and response.b().
		/// Any other reply gives null and leaves statementHandle unchanged.
		/// </summary>
		public Xsk a()
		{
			this.PrepareSql(true, new XsG());
			BT result = GdW.p(this.c, null, this.dcd, null, null, null, true, null);
			bool n = result is GFL;
			if (n)
			{
				GFL response = (GFL)result;
				this.statementHandle = response.s();
				Xsk schema = new Xsk(XWT.q(response.Xl()), response.b());
				return schema;
			}
			return null;
		}

		/// <summary>
		/// Binding choice: with a known type, marker names and parameters, and neither dcd.at() nor
		/// cc(), ordinary statements bind by column and EXECUTE forms bind by name against the
		/// procedure's parameters. If at() or cc() holds, values bind by position with type ANY.
		/// Without names or parameters only CALL gets bindings, in procedure parameter order; every
		/// other statement is sent with null bindings.
		/// </summary>
		public virtual BT Jd(XsG parameters, int options)
		{
			XBR procedureParameters = null;
			string[] names = this.PrepareSql(!IF.Uq(this.statementHandle), parameters);
			XLm query = this.cP().k().a();
			XdL type = this.cP().k().q();
			VCL bindings = null;
			BT result;
			bool n = type != XdL.Unknown;
			if (n)
			{
				n = names != null && parameters != null;
				if (n)
				{ 
					n = !this.dcd.at() && !this.cc();
					if (n)
					{
						n = type != XdL.ExecuteProcedure && type != XdL.Execute;
						if (n)
						{
							bindings = this.BindColumnParameters(query, names, parameters);
						}
						else
						{
							n = procedureParameters != null;
							if (!n)
							{
								Xjm table = query.WZ();
								procedureParameters = new XBR(this.dcd.Ym(table.p(), table.I(), table.b()));
							}
							bindings = this.BindNamedParameters(names, procedureParameters, parameters);
						}
					}
					else
					{
						bindings = this.BindPositionalParameters(names, parameters);
					}
				}
				else
				{
					n = type == XdL.Call;
					if (n)
					{
						string sql = this.cP().k().o();
						Xjm procedure = XTA.r(new XjR(sql));
						procedureParameters = FY.j(this.dcd, procedure.p(), procedure.I(), procedure.b());
						bindings = this.BindProcedureParameters(procedureParameters, parameters);
					}
				}
				// The cast assumes GdW.u returns a GFL; any other BT throws InvalidCastException.
				GFL response = (GFL)GdW.u(this.c, this.columnRewriter, this.dcd, bindings, null, null, false, this.statementHandle);
				this.resultId = response.g();
				result = response;
			}
			else
			{
				// An Unknown type is sent only when dcd.at() or cc() holds; otherwise VRQ is
				// thrown before anything is sent.
				n = this.dcd.at() || this.cc();
				if (n)
				{
					GFL response = (GFL)GdW.u(this.c, this.columnRewriter, this.dcd, bindings, null, null, false, this.statementHandle);
					this.resultId = response.g();
					result = response;
				}
				else
				{
					throw new VRQ("Unknown statement.");
				}
			}
			return result;
		}

		public void q()
		{
			GdW.s(this.resultId, this.c, this.dcd);
		}

		/// <summary>
		/// Sets c and returns bind-marker names in marker order. It returns null when no step
		/// produces names: raw SQL text, CALL, or Unknown. In the dcd.at() branch, names come from
		/// Gdm only when parameters has entries, and Gdm's rewritten text replaces c. In the other
		/// branch, names come from the GLE writer that renders the rewritten query.
		/// </summary>
		private string[] PrepareSql(bool prepared, XsG parameters) 
		{
			string[] names = null;
			XLm query = null;
			XdL type = XdL.Unknown;
			bool n;

			n = this.dcd.at();
			if (n)
			{
				n = this.cc();
				if (n)
				{
					query = this.cP().k().a();
					type = this.cP().k().q();
					n = query != null && type == XdL.Select;
					if (n)
					{
						// GTY wraps table-function sources in TABLE(...) before the SELECT is
						// rendered with GLE.
						GTY rewriter = new GTY();
						XjI select = (XjI)this.cP().k().WK();
						rewriter.Xc(select);
						query = select.a();
						XLC writer = new GLE();
						writer.jv(GLU.cyf);
						this.c = writer.jI(query);
					}
					else
					{
						this.c = this.cP().k().o();
					}
				}
				else
				{
					this.c = this.cP().k().o();
				}
				n = parameters != null && parameters.o() > 0;
				if (n)
				{
					Gdm parser = new Gdm(this.c);
					this.c = parser.D();
					int count = parser.U();
					names = new string[count];
					for (int index = 0; index < count; index = index + 1)
					{
						names[index] = parser.D(index);
					}
				}
			}
			else
			{
				bool n2 = this.cc();
				if (n2)
				{
					this.c = this.cP().k().o();
				}
				else
				{
					query = this.cP().k().a();
					type = this.cP().k().q();
					n2 = type == XdL.Select;
					if (n2)
					{
						// GTI below uses this analyzer, and BindColumnParameters later builds its
						// own resolver from it.
						this.analyzer = new XEh(this.dcd, this.cP().k().a());
						this.comparisonCollector = new GTU();
						this.columnCollector = new GTA();
						this.analyzer.U(this.comparisonCollector);
						this.analyzer.h(this.columnCollector);
						this.analyzer.h();
					}
					n2 = type == XdL.Select;
					if (n2)
					{
						XjI select = (XjI)this.cP().k().WK();
						// GTI aliases select-list columns, and the rewriter is kept so Jd can pass
						// it to GdW.u.
						this.columnRewriter = new GTI(this.analyzer, this.dcd.Ym("ignorecase", false));
						this.columnRewriter.Xc(select);
						query = select.a();
					}
					else
					{
						// Only INSERT, UPDATE and DELETE yield a target. Any other type leaves it
						// null and skips CheckTemporaryTable.
						XjL target = null;
						XjI statement = this.cP().k();
						bool flag = type == XdL.Insert;
						if (flag)
						{
							target = statement.F().M();
						}
						else
						{
							flag = type == XdL.Update;
							if (flag)
							{
								target = statement.z().I();
							}
							else
							{
								flag = type == XdL.Delete;
								if (flag)
								{
									target = statement.M().N();
								}
							}
						}
						flag = target != null;
						if (flag)
						{
							this.CheckTemporaryTable(target);
						}
						// With the mergeinsert setting, an INSERT is replaced by a MERGE built
						// from it. The prepared flag decides whether marker expressions are kept
						// or parameter values are substituted.
						flag = type == XdL.Insert && this.dcd.Ym("mergeinsert", false);
						if (flag)
						{
							query = this.BuildMergeStatement(prepared, this.cP().k().F(), parameters);
						}
					}
					XLC writer = new GLE();
					writer.jv(GLU.cyf);
					n2 = type == XdL.Call;
					if (n2)
					{
						string sql = this.cP().k().o();
						Xjm procedure = XTA.r(new XjR(sql));
						XBR procedureParameters = FY.j(this.dcd, procedure.p(), procedure.I(), procedure.b());
						this.c = this.BuildCallStatement(sql, procedureParameters);
					}
					else
					{
						n2 = type == XdL.Unknown;
						// For Unknown, c only changes when the parsed query is GLp; otherwise it
						// keeps whatever it held before.
						if (n2)
						{
							if (query is GLp)
							{
								this.c = this.originalSql;
							}
						}
						else
						{
							this.c = writer.jI(query);
							names = writer.I();
						}
					}
				}
			}
			return names;
		}

		/// <summary>
		/// The key is the 1-based position among IN (1) and INOUT (2) parameters only. Missing
		/// values are skipped but still take a position. For example, with directions 1, 4, 1 and
		/// all values set, the keys are 1 and 2.
		/// </summary>
		private VCL BindProcedureParameters(XBR procedureParameters, XsG parameters)
		{
			int position = 1;
			VCL bindings = new VCL();
			for (int index = 0; index < procedureParameters.k(); index = index + 1)
			{
				XsY parameter = ((QL<XsY>)procedureParameters).x(index);
				int direction = parameter.C();
				if (direction == 1 || direction == 2)
				{
					XsV value = FY.j(parameters, parameter.N());
					if (value == null)
					{
						position = position + 1;
						continue;
					}
					VCL binding = new VCL();
					string bindingType = procedureParameters.YB(value.p(), "sf_bindingtype");
					bindingType = GdW.p(bindingType, this.dcd.XH("_persist_client_timestamp_mapping"));
					bool isNull = value.y() == null;
					if (isNull)
					{
						bindingType = "ANY";
					}
					binding.Add("type");
					binding.Add(bindingType);
					binding.Add("value");
					isNull = value.y() == null;
					if (isNull)
					{
						binding.Add(new Gds());
					}
					else
					{
						binding.Add(GdW.b(bindingType, value, this.dcd));
					}
					bindings.Add(IF.UK(position));
					bindings.Add(binding);
					position = position + 1;
				}
			}
			return bindings;
		}

		/// <summary>
		/// Unlike BindProcedureParameters, a name whose value cannot be found takes no position:
		/// with names a, b, c and b unset, a gets key 1 and c gets key 2. A missing name starting
		/// with "@" is retried through IF.z on VCm.t(name, 1); an ordinal n looks up
		/// procedureParameters.j(n - 1), so ordinal 2 uses j(1).
		/// </summary>
		private VCL BindNamedParameters(string[] names, XBR procedureParameters, XsG parameters)
		{
			int position = 1;
			VCL bindings = new VCL();
			for (int index = 0; index < names.Length; index = index + 1)
			{
				VCL binding = new VCL();
				string name = names[index];
				XsV value = FY.j(parameters, name);
				bool flag = value == null;
				if (flag)
				{
					flag = name.StartsWith("@");
					if (flag)
					{
						int ordinal = IF.z(VCm.t(name, 1), -1);
						flag = ordinal >= 0;
						if (flag)
						{
							name = procedureParameters.j(ordinal - 1);
							value = FY.j(parameters, name);
						}
					}
				}
				flag = value == null;
				if (flag)
				{
					continue;
				}
				string bindingType = procedureParameters.YB(value.p(), "sf_bindingtype");
				bindingType = GdW.p(bindingType, this.dcd.XH("_persist_client_timestamp_mapping"));
				flag = value.y() == null;
				if (flag)
				{
					bindingType = "ANY";
				}
				// Each binding is a flat list of alternating keys and values: "type" then the type
				// name, "value" then the converted value. A null value forces type ANY and is sent
				// as a Gds.
				binding.Add("type");
				binding.Add(bindingType);
				binding.Add("value");
				flag = value.y() == null;
				if (flag)
				{
					binding.Add(new Gds());
				}
				else
				{
					binding.Add(GdW.b(bindingType, value, this.dcd));
				}
				// bindings alternates too: the position from IF.UK, then its binding.
				bindings.Add(IF.UK(position));
				bindings.Add(binding);
				position = position + 1;
			}
			return bindings;
		}

		/// <summary>
		/// The key is always index + 1, so keys follow marker order. In the analyzer path a marker
		/// the resolver cannot map is skipped and leaves a gap, for example keys 1 and 3 only.
		/// Without an analyzer, or without a matching column in the query, the type comes from the
		/// value's own type via GdW.z. It is overridden by the column's sf_bindingtype when the
		/// column's table is found in dcd.XK(query) under its lower-cased name; query.j() is used
		/// as the table when IF.Uq holds for column.U().
		/// </summary>
		private VCL BindColumnParameters(XLm query, string[] names, XsG parameters)
		{
			XEG resolver = new XEG(this.analyzer);
			VCL bindings = new VCL();
			for (int index = 0; index < names.Length; index = index + 1)
			{
				VCL binding = new VCL();
				string name = names[index];
				XpY column = GpY.r(query, name);
				bool flag1 = this.analyzer == null || column == null;
				string bindingType;
				if (flag1)
				{
					XsV value = FY.j(parameters, name);
					bindingType = GdW.z(value.q(), this.dcd.XH("_persist_client_timestamp_mapping"));
					flag1 = column != null;
					if (flag1)
					{
						string tableName = null;
						flag1 = column != null;
						if (flag1)
						{
							tableName = column.U();
						}
						flag1 = IF.Uq(tableName);
						if (flag1)
						{
							tableName = query.j();
						}
						VBG<string, ms> tables = this.dcd.XK(query);
						flag1 = tables.ContainsKey(tableName.ToLower());
						if (flag1)
						{
							ms table = tables.C(tableName.ToLower());
							XWA columnInfo = table.U(column.k());
							bindingType = columnInfo.JB("sf_bindingtype");
						}
					}
					flag1 = value.y() == null;
					if (flag1)
					{
						bindingType = "ANY";
					}
					binding.Add("type");
					binding.Add(bindingType);
					binding.Add("value");
					flag1 = value.y() == null;
					if (flag1)
					{
						binding.Add(new Gds());
					}
					else
					{
						binding.Add(GdW.b(bindingType, value, this.dcd));
					}
				}
				else
				{
					XWs columnInfo = resolver.k(column);
					flag1 = columnInfo != null;
					if (!flag1)
					{
						continue;
					}
					XsV value = FY.j(parameters, name);
					bindingType = columnInfo.JB("sf_bindingtype");
					bindingType = GdW.p(bindingType, this.dcd.XH("_persist_client_timestamp_mapping"));
					// Here ANY is also used when IF.Uq holds for the resolved binding type, not
					// only for a null value.
					flag1 = value.y() == null || IF.Uq(bindingType);
					if (flag1)
					{
						bindingType = "ANY";
					}
					binding.Add("type");
					binding.Add(bindingType);
					binding.Add("value");
					flag1 = value.y() == null;
					if (flag1)
					{
						binding.Add(new Gds());
					}
					else
					{
						binding.Add(GdW.b(bindingType, value, this.dcd));
					}
				}
				bindings.Add(IF.UK(index + 1));
				bindings.Add(binding);
			}
			return bindings;
		}

		/// <summary>
		/// Every value is sent with type ANY and its text from GdW.y. A null text is sent as the
		/// string "null", and a null value as a Gds. A marker with no matching value is tried as a
		/// 1-based ordinal when IF.Uj accepts its name, so an ordinal of 3 takes parameters.b(2).
		/// If that also finds nothing, Ad reports the unset variable.
		/// </summary>
		private VCL BindPositionalParameters(string[] names, XsG parameters)
		{
			VCL bindings = new VCL();
			for (int index = 0; index < names.Length; index = index + 1)
			{
				string name = names[index];
				XsV value = FY.j(parameters, name);
				bool flag = value == null && IF.Uj(names[index]);
				if (flag)
				{
					int ordinal = IF.z(name, -1);
					flag = ordinal > 0;
					if (flag)
					{
						value = parameters.b(ordinal - 1);
					}
				}
				flag = value == null;
				if (flag)
				{
					string code = "CoreException";
					string message = "Bind variable '{0}' not set.";
					string[] args = new string[1];
					args[0] = names[index];
					throw new Ad(code, IF.sf(message, args));
				}
				VCL binding = new VCL();
				binding.Add("type");
				binding.Add("ANY");
				binding.Add("value");
				flag = value.y() == null;
				if (flag)
				{
					binding.Add(new Gds());
				}
				else
				{
					string text = GdW.y(value.q(), value, this.dcd);
					binding.Add(text == null ? "null" : text);
				}
				bindings.Add(IF.UK(index + 1));
				bindings.Add(binding);
			}
			return bindings;
		}

		/// <summary>
		/// Turns an INSERT into a MERGE of the insert table, aliased Target, against a one-row
		/// source aliased Source that selects the key column values. Columns for which
		/// columnInfo.k() holds form the join condition. All columns go to the insert action, and
		/// only the others go to the update action. Without any such key column, Ad is thrown.
		/// </summary>
		private XLm BuildMergeStatement(bool prepared, XoI insert, XsG parameters)
		{
			Xjm table = insert.WZ();
			XpG<XpY> columns = insert.dO();
			XpG<XpY> updateColumns = new XpG<XpY>();
			XpG<XpY> insertColumns = new XpG<XpY>();
			XpG<XpY> keyColumns = new XpG<XpY>();
			Xjm target = new Xjm(table.p(), table.I(), table.b(), "Target", table.j(), table.N(), table.h(), table.t(), table.Ep(), table.EI());
			// With no column list, each metadata column is paired by position with the first row's
			// value. Only rows.b(0) is used, and it must hold at least as many values as the table
			// has columns.
			bool flag = columns.o() == 0;
			if (flag)
			{
				Xjm insertTable = insert.WZ();
				ms metadata = FY.a(this.cY(), insertTable.p(), insertTable.I(), insertTable.b());
				XpG<XpI[]> rows = insert.q();
				for (int index = 0; index < metadata.k(); index = index + 1)
				{
					XWA columnInfo = ((QL<XWA>)metadata).x(index);
					Xoh column = new Xoh(target, columnInfo.N(), rows.b(0)[index]);
					XdY value = null;
					// When dW() holds, a prepared statement keeps the expression itself. Otherwise
					// the parameter named by column.y() is converted with the column's
					// sf_bindingtype into a string literal.
					bool flag2 = column.dW();
					if (flag2)
					{
						flag2 = prepared;
						XdY literal;
						if (flag2)
						{
							literal = (XdY)column.dJ();
						}
						else
						{
							XsV parameter = FY.j(parameters, column.y());
							literal = new XdY(XdB.String, GdW.b(columnInfo.JB("sf_bindingtype"), parameter, this.dcd));
						}
						value = literal;
					}
					else
					{
						value = new XdY(column.dJ().dT());
					}
					flag2 = columnInfo.k();
					if (flag2)
					{
						keyColumns.Add(column);
					}
					else
					{
						updateColumns.Add(new Xoh(target, column.k(), value));
					}
					insertColumns.Add(new Xoh(target, column.k(), value));
				}
			}
			else
			{
				ms metadata = FY.a(this.cY(), table.p(), table.I(), table.b());
				for (int index = 0; index < columns.o(); index = index + 1)
				{
					XpY column = columns.b(index);
					XWA columnInfo = metadata.b(column.k());
					bool flag1 = columnInfo == null;
					// Listed columns missing from the table metadata are left out of every list.
					if (!flag1)
					{
						XdY value = null;
						bool flag2 = column.dW();
						if (flag2)
						{
							flag2 = prepared;
							if (flag2)
							{
								value = (XdY)column.dJ();
							}
							else
							{
								XsV parameter = FY.j(parameters, ((Xoh)column).y());
								value = new XdY(XdB.String, GdW.b(columnInfo.JB("sf_bindingtype"), parameter, this.dcd));
							}
						}
						else
						{
							value = new XdY(column.dJ().dT());
						}
						flag2 = columnInfo.k();
						if (flag2)
						{
							keyColumns.Add(column);
						}
						else
						{
							updateColumns.Add(new Xoh(target, column.k(), value));
						}
						insertColumns.Add(new Xoh(target, column.k(), value));
					}
				}
			}
			bool flag3 = keyColumns.o() == 0;
			if (flag3)
			{
				throw new Ad("CoreException", "The primary was required for Merge statement.");
			}
			XpG<XpY> keyValues = new XpG<XpY>();
			for (int index = 0; index < keyColumns.o(); index = index + 1)
			{
				Xoh key = (Xoh)(keyColumns.b(index));
				// For prepared statements, a key literal for which dP() holds is replaced by a
				// literal of its dT() value. Unprepared keys always use dT().
				bool flag2 = prepared;
				if (flag2)
				{
					XdY keyValue = (XdY)key.dJ();
					bool flag4 = keyValue.dP();
					if (flag4)
					{
						keyValues.Add(new XpQ(key.k(), new XdY(key.dJ().dT())));
					}
					else
					{
						keyValues.Add(new XpQ(key.k(), keyValue));
					}
				}
				else
				{
					keyValues.Add(new XpQ(key.k(), new XdY(key.dJ().dT())));
				}
			}
			Xjj source = new Xjj(keyValues, null, null, null, null, false, null, null, false, null, null, false, null);
			Xjm sourceTable = new Xjm(source, "Source");
			Xoh firstKey = (Xoh)(keyColumns.b(0));
			// Keys id and region give Target.id = Source.id AND Target.region = Source.region.
			Xpp condition = new Xpd(new Xoh(target, firstKey.k()), XNs.Equal, new Xoh(sourceTable, firstKey.k()));
			for (int index = 1; index < keyColumns.o(); index = index + 1)
			{
				Xoh key = (Xoh)(keyColumns.b(index));
				condition = new Xpo(condition, Xod.And, new Xpd(new Xoh(target, key.k()), XNs.Equal, new Xoh(sourceTable, key.k())));
			}
			XpG<XoT> actions = new XpG<XoT>();
			// The action built from insertColumns is added before the one built from
			// updateColumns.
			actions.Add(new Xom(insertColumns));
			actions.Add(new XoC(updateColumns));
			Xos merge = new Xos(null);
			merge.JW(target);
			merge.U(sourceTable);
			merge.g(condition);
			merge.e(actions);
			return merge;
		}

		/// <summary>
		/// Writes one ? per IN (1) or INOUT (2) parameter, in procedure order. Directions 1, 4, 2
		/// give "CALL &lt;name&gt; (?, ?)", and with none the text ends in " ()". Only the parsed
		/// name parts are kept; the argument list of sql is not copied.
		/// </summary>
		private string BuildCallStatement(string sql, XBR procedureParameters)
		{
			Xjm parsed = XTA.r(new XjR(sql));
			Xjm procedure = new Xjm(parsed.p(), parsed.I(), parsed.b());
			XLC writer = new GLE();
			VCR arguments = new VCR();
			VCR call = new VCR();
			call.AT("CALL ").AT(writer.jD(procedure)).AT(" (");
			for (int index = 0; index < procedureParameters.k(); index = index + 1)
			{
				XsY parameter = ((QL<XsY>)procedureParameters).x(index);
				int direction = parameter.C();
				if (direction == 1 || direction == 2)
				{
					// A separator is written before every placeholder after the first.
					bool flag = arguments.ToString().Length > 0;
					if (flag)
					{
						arguments.AT(", ");
					}
					arguments.AT("?");
				}
			}
			call.AT(arguments.ToString()).AT(")");
			return call.ToString();
		}

		/// <summary>
		/// Throws Ad when the target's table satisfies XdG.I(table.b()); a null target or null
		/// table passes.
		/// </summary>
		private void CheckTemporaryTable(XjL target)
		{
			bool flag1 = target == null;
			if (!flag1)
			{
				Xjm table = target.WZ();
				bool flag = table != null && XdG.I(table.b());
				if (flag)
				{
					throw new Ad("CoreException", "Temporary table functionality is disabled with Arrow support. Please set Other='EnableArrow=False;' in the connection to use this feature.");
				}
			}
		}
	}
}
