/*
 * Runs a merge statement and reports its results. nC prepares the base with the database and then
 * picks one of three paths. The first sends raw SQL text. The second sends a merge, which is
 * rewritten into a key-matched merge when the mergeinsert option is set. The third applies when
 * the source name is accepted by gmw.S: rows are uploaded either through a temporary table or as
 * JSON bindings. Result messages come back through pv, which fills columnIndexes and, for
 * memory-table sources, insertedResults. The upload methods later read both to sum inserted rows.
 * tableInfos must be loaded before any statement builder runs.
 */
using System;
using System.Data.Common;

namespace owo230N
{
	/// <summary>
	/// Executes merge statements.
	/// </summary>
	internal class hAm : hAC, pp, ggr
	{
		#region 成员变量区域
		// 数据源为内存表时收集的结果行。
		private hrp insertedResults;

		// 以小写表名为键的表信息。
		private rVp<string, lV> tableInfos;
		#endregion

		#region 运营
		public void pv(heX message)
		{
			bool isRow = message.gE() == null || OK.ip(message.kL("@isschema"));
			if (!isRow)
			{
				string columnName = message.kL("ColumnName");
				if (this.columnIndexes == null)
				{
					this.columnIndexes = new hhN();
				}
				// Names are lowercased before the check, so a repeat that differs only in case
				// keeps the first position.
				if (!this.columnIndexes.ContainsKey(columnName.ToLower()))
				{
					this.columnIndexes.l(columnName.ToLower(), this.columnIndexes.V());
				}
			}
			else
			{
				// A copy of the row is stored, so the held rows do not share the message's own row
				// object.
				hrp row = (hrp)message.gw().Clone();
				if (this.columnIndexes == null)
				{
					// If no schema messages came first, the map supplied with the row is used as
					// is.
					this.columnIndexes = (hhN)message.gE();
				}
				// For memory-table sources the rows are kept until an upload finishes. The upload
				// methods then sum their "number of rows inserted" column.
				if (isMemoryTableSource)
				{
					if (insertedResults == null)
					{
						insertedResults = new hrp();
					}
					insertedResults.Add(row);
				}
				else
				{
					// 收集更新、插入和多表连接更新的行数。
					hrp bag = (hrp)message.gw();
					// Other sources hand the three count columns to the base class together with
					// the current column map.
					D(new string[]
					{
						"number of rows updated",
						"number of rows inserted",
						"number of multi-joined rows updated"
					}, bag, this.columnIndexes);
				}
			}
		}

		public string pY()
		{
			// Always returns null.
			string result = null;
			return result;
		}
		#endregion

		#region 基类重载
		public void nC(rlK db)
		{
			// The base must be set up with the database before ExecuteCore reads any statement
			// state.
			base.R(db);
			try
			{
				this.ExecuteCore();
			}
			catch (IT)
			{
				// IT passes through unchanged; any other exception is wrapped once as a
				// CoreException that keeps the original as its inner exception.
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}
		#endregion

		#region 帮助方法

		#region 核心操作
		private void ExecuteCore()
		{
			try
			{
				// When d is set, the statement text is sent as written and no rewriting happens.
				if (this.d)
				{
					this.ExecuteSqlText();
				}
				else
				{
					// Later lookups key these entries by lowercased table name.
					tableInfos = djz.LY(djs.Ij());
					gbT statement = djs.jd();
					// isMemoryTableSource is only ever set here, and only when the statement has a
					// source that gmw.S accepts; otherwise it stays false.
					if (statement.c() != null)
					{
						string sourceName = djs.jd().c().m();
						if (gmw.S(sourceName))
						{
							isMemoryTableSource = true;
						}
					}
					bool isUpsert = false;
					if (djz.hw("mergeinsert", false))
					{
						// The builders below read the first key column, so an upsert cannot
						// proceed unless G accepts the statement against the table info.
						if (!G(statement, tableInfos))
						{
							throw new IT("CoreException", "The primary was required for Merge statement.");
						}
						isUpsert = true;
					}
					if (isMemoryTableSource)
					{
						this.ExecuteUpsert(isUpsert, statement);
					}
					else
					{
						this.ExecuteMerge(isUpsert, statement);
					}
				}
			}
			catch (IT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
		}

		private void ExecuteMerge(bool isUpsert, gbT statement)
		{
			gYb mergeStatement = null;
			// A plain merge is sent as parsed; an upsert is first rebuilt as a merge that matches
			// on key columns.
			if (isUpsert)
			{
				mergeStatement = BuildMergeStatement(statement);
			}
			else
			{
				mergeStatement = statement;
			}
			gYX writer = new hbV();
			writer.KO(hbO.R);
			this.djq.qr("sqltext", OK.iM(writer.KE(mergeStatement), false));
			// Parameters are bound here only when the merge is sent unchanged.
			if (!isUpsert)
			{
				gfg<gmO> parameters = this.djs.Ij().K();
				if (parameters != null && parameters.m() > 0)
				{
					c(this.djq, parameters, this.tableInfos);
				}
			}
			// Passing this as the receiver routes every result message to pv.
			this.djr.LY(new hXb(), this.djq, this);
		}

		private void ExecuteUpsert(bool isUpsert, gbT statement)
		{
			// An upsert from a memory table goes through a temporary table; otherwise the rows are
			// bound directly into the rewritten statement.
			if (isUpsert)
			{
				this.ExecuteWithTemporaryTable(statement);
			}
			else
			{
				this.ExecuteWithClientBinding(statement);
			}
		}

		// 通过临时表上传数据，再合并到目标表。
		private void ExecuteWithTemporaryTable(gbT statement)
		{
			// Failures are collected in error rather than thrown. affected stays 0 unless the
			// merge itself completes. In every case the outcome is reported once through J.
			string sourceName = statement.c().m();
			int affected = 0;
			gAX temporaryTable = null;
			System.Exception error = null;
			bool created = false;
			heX settings = gVq.K();
			OK.Of(this.djq, settings, false);
			try
			{
				// A null from Q is reported as a temporary table that already exists; no create is
				// attempted and nothing is dropped.
				temporaryTable = this.Q(statement.MF());
				if (temporaryTable == null)
				{
					string text2 = "CoreException";
					string text3 = "The temporarily table for table '{0}' already exists.";
					string[] array = new string[1];
					array[0] = statement.m();
					error = new IT(text2, OK.pW(text3, array));
				}
				else
				{
					gYb createStatement = this.c(temporaryTable, statement);
					// W runs the create statement. On failure the generated SQL is placed in the
					// message.
					if (!this.W(settings, createStatement))
					{
						string text4 = "CoreException";
						string text5 = "Create temporarily table '{0}' failed. SQL [{1}]";
						string[] array2 = new string[2];
						array2[0] = statement.m();
						array2[1] = gYX.f().KE(createStatement);
						error = new IT(text4, OK.pW(text5, array2));
					}
					else
					{
						created = true;
						// Upload must finish before the merge reads the temporary table.
						this.UploadToTemporaryTable(sourceName, temporaryTable, statement);
						affected = this.MergeFromTemporaryTable(settings, temporaryTable, statement);
					}
				}
			}
			catch (System.Exception ex2)
			{
				error = ex2;
			}
			finally
			{
				// The table is dropped only if this call created it, even when the upload or merge
				// threw.
				if (temporaryTable != null && created)
				{
					this.K(settings, temporaryTable);
				}
			}
			try
			{
				if (error != null)
				{
					// The error's message text goes to J in place of throwing. A failure inside J
					// itself is wrapped as a CoreException.
					this.J(affected, OK.pz(error));
				}
				else
				{
					this.J(affected, null);
				}
			}
			catch (System.Exception ex3)
			{
				throw new IT("CoreException", OK.pz(ex3), ex3);
			}
		}

		// 通过客户端绑定直接执行语句。
		private void ExecuteWithClientBinding(gbT statement)
		{
			string sourceName = statement.c().m();
			rVp<string, string> parameterTypes = new rVp<string, string>();
			rVp<string, string> parameterColumns = new rVp<string, string>();
			// Fills parameterTypes with a type for each bound parameter and parameterColumns with
			// the source column for each one, and returns a copy whose source is removed.
			gbT bindStatement = this.BuildBindingStatement(statement, parameterTypes, parameterColumns);
			int affected = 0;
			System.Exception error = null;
			Xd reader = this.f(sourceName);
			// Size is parameter count times reader.nb(). For example, 3 parameters with nb() of
			// 1000 give 3000. A threshold of 5000 keeps that inline; a threshold of 0 (the
			// fallback) sends any positive size to the persisted path.
			int size = parameterTypes.m() * reader.nb();
			int threshold = OK.Ax(this.djq.kL("_persist_client_binding_threshold"), 0);
			try
			{
				if (size > threshold)
				{
					affected = this.ExecuteWithPersistedBinding(sourceName, bindStatement, parameterColumns, parameterTypes);
				}
				else
				{
					affected = this.ExecuteWithInlineBinding(bindStatement, reader, parameterTypes, parameterColumns);
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
			}
			// As with the temporary-table path, errors are reported through J and not thrown.
			this.J(affected, error != null ? OK.pz(error) : null);
		}

		// 将临时表中的数据合并到目标表。
		private int MergeFromTemporaryTable(heX settings, gAX temporaryTable, gbT statement)
		{
			int count = 0;
			try
			{
				gYX writer = new hbV();
				gYb mergeStatement = this.BuildMergeFromTemporaryTable(temporaryTable, statement);
				string sqlText = writer.KE(mergeStatement);
				settings.qr("sqltext", OK.iM(sqlText, false));
				// Results go to a separate collector, so pv does not see them and insertedResults
				// is not touched.
				hmg collector = new hmg();
				this.djr.LY(new hXb(), settings, collector);
				gCg<heX> messages = collector.e();
				for (int i = 0; i < messages.Ms(); i++)
				{
					heX result = messages.qk(i);
					if (!OK.At(result.kL("@isschema"), false))
					{
						// count is reset on each non-schema message, so the last one decides the
						// result. For example, 4 updated plus 2 inserted returns 6.
						count = OK.Ax(result.kL("number of rows updated"), 0);
						count += OK.Ax(result.kL("number of rows inserted"), 0);
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new IT("CoreException", OK.pz(ex), ex);
			}
			return count;
		}

		// 将内存表中的数据插入临时表。
		private void UploadToTemporaryTable(string sourceName, gAX temporaryTable, gbT statement)
		{
			rVp<string, string> parameterTypes = new rVp<string, string>();
			rVp<string, string> parameterColumns = new rVp<string, string>();
			// Called only to fill the two maps; the returned copy is not used.
			this.BuildBindingStatement(statement, parameterTypes, parameterColumns);
			// The insert keeps the original column list but targets the temporary table.
			gbT insertStatement = new gbT(null);
			insertStatement.ra(temporaryTable);
			insertStatement.rL(statement.ME());
			Xd reader = this.f(sourceName);
			int size = parameterTypes.m() * reader.nb();
			int threshold = OK.Ax(this.djq.kL("_persist_client_binding_threshold"), 0);
			if (size > threshold)
			{
				this.ExecuteWithPersistedBinding(sourceName, insertStatement, parameterColumns, parameterTypes);
			}
			else
			{
				this.ExecuteWithInlineBinding(insertStatement, reader, parameterTypes, parameterColumns);
			}
		}

		// 以 JSON 绑定分批发送数据。
		private int ExecuteWithInlineBinding(gbT statement, Xd reader, rVp<string, string> parameterTypes, rVp<string, string> parameterColumns)
		{
			gYX writer = new hbV();
			writer.KO(hbO.R);
			// The SQL text is set once; only the binding is replaced for each batch.
			this.djq.qr("sqltext", OK.iM(writer.KE(statement), false));
			rVp<string, hhb> valueBuilders = new rVp<string, hhb>();
			int size = 0;
			while (reader.nF())
			{
				size += this.AppendRowValues(reader, parameterColumns, parameterTypes, valueBuilders);
				// Size counts the characters appended, so a batch is sent once 20971520 or more
				// have built up. Each send reuses the same sqltext.
				if (size >= 20971520)
				{
					string binding = this.BuildBindingJson(parameterTypes, valueBuilders);
					this.djq.qr("binding", binding);
					this.djr.LY(new hXb(), this.djq, this);
					// Clearing the builders makes each batch carry only its own rows. Resetting
					// size stops the final send from repeating a batch.
					valueBuilders.Clear();
					size = 0;
				}
			}
			// An empty reader sends nothing at all.
			if (size > 0)
			{
				string binding = this.BuildBindingJson(parameterTypes, valueBuilders);
				this.djq.qr("binding", binding);
				this.djr.LY(new hXb(), this.djq, this);
			}
			// 统计插入的行数。
			int inserted = 0;
			// Sums the inserted count from every row held in insertedResults. Rows whose column
			// position is out of range or whose value is null are skipped. The list is never
			// cleared, so rows from earlier sends are summed too.
			if (this.insertedResults != null)
			{
				for (int i = 0; i < this.insertedResults.O(); i++)
				{
					hrp bag = (hrp)this.insertedResults.l(i);
					int index = (int)this.columnIndexes.f("number of rows inserted");
					if (index < bag.O() && bag.l(index) != null)
					{
						inserted += OK.Ax(bag.l(index).ToString(), 0);
					}
				}
			}
			return inserted;
		}

		// 通过服务端保存的绑定上传数据。
		private int ExecuteWithPersistedBinding(string sourceName, gbT statement, rVp<string, string> parameterColumns, rVp<string, string> parameterTypes)
		{
			gYX writer = new hbV();
			writer.KO(hbO.R);
			this.djq.qr("sqltext", OK.iM(writer.KE(statement), false));
			gCg<string> boundColumns = new gCg<string>();
			gfg<gfJ> columns = statement.ME();
			string[] columnTypes = new string[columns.m()];
			bool[] isDateTime = new bool[columns.m()];
			for (int i = 0; i < columns.m(); i++)
			{
				string columnName = null;
				// Each statement column must be a gbN; its K() name is looked up in
				// parameterColumns.
				string parameterName = ((gbN)columns.D(i)).K();
				if (parameterColumns.ContainsKey(parameterName))
				{
					columnName = parameterColumns.V(parameterName);
				}
				// A column with no mapped source stays null in columnTypes, and that null is still
				// sent at its position below.
				if (!OK.ip(columnName))
				{
					boundColumns.Add(columnName);
					columnTypes[i] = parameterTypes.V(parameterName);
					isDateTime[i] = this.H(parameterTypes.V(parameterName));
				}
			}
			// Every typed parameter must map to a column. For example, 3 types with 2 matches
			// throws.
			if (boundColumns.Ms() != parameterTypes.m())
			{
				throw new IT("CoreException", "Missed the input parameters.");
			}
			this.djq.qr("_uploadmemorytablename", sourceName);
			this.djq.qr("_uploadtablename", statement.m());
			for (int i = 0; i < columnTypes.Length; i++)
			{
				this.djq.LC("_uploadcolumntype", columnTypes[i], i);
			}
			// Unlike the other paths, the server receives the source table name and the column
			// types, not the row values, and hXr is used instead of hXb.
			this.djr.LY(new hXr(), this.djq, this);
			// 统计插入的行数。
			int inserted = 0;
			if (this.insertedResults != null)
			{
				for (int i = 0; i < this.insertedResults.O(); i++)
				{
					hrp bag = (hrp)this.insertedResults.l(i);
					int index = (int)this.columnIndexes.f("number of rows inserted");
					if (index < bag.O() && bag.l(index) != null)
					{
						inserted += OK.Ax(bag.l(index).ToString(), 0);
					}
				}
			}
			return inserted;
		}

		// 直接执行原始 SQL 文本。
		private void ExecuteSqlText()
		{
			gYb statement = this.djs.Ij();
			// The raw text from It() is sent as written. The parsed statement, when there is one,
			// only supplies parameters.
			this.djq.qr("sqltext", OK.iM(this.djs.It(), false));
			if (statement != null)
			{
				gfg<gmO> parameters = statement.K();
				this.D(this.djq, parameters);
			}
			this.djr.LY(new hXb(), this.djq, this);
		}
		#endregion

		#region 绑定数据
		// 复制语句并收集各参数的类型。
		private gbT BuildBindingStatement(gbT statement, rVp<string, string> parameterTypes, rVp<string, string> parameterColumns)
		{
			// Works on a copy with its source cleared, so the caller's statement is not changed.
			// hmf is given parameterColumns and run over that copy.
			hmf binder = new hmf(statement, parameterColumns);
			gAT copy = new gAT(statement);
			copy.jd().i(null);
			binder.Lo(copy);
			gfg<gfJ> columns = copy.Ij().ME();
			for (int i = 0; i < columns.m(); i++)
			{
				gfN value = columns.D(i).IX();
				if (value != null && value is gmO)
				{
					string parameterName = ((gmO)value).R();
					// Only parameters present in parameterColumns get a type. The type comes from
					// hAC.c, which also receives the _persist_client_timestamp_mapping setting.
					if (parameterColumns.ContainsKey(parameterName))
					{
						string type = hAC.c(columns.D(i), copy.Ij(), this.tableInfos, this.djq.kL("_persist_client_timestamp_mapping"));
						parameterTypes.nk(parameterName, type);
					}
				}
			}
			return copy.jd();
		}

		// 将当前行的值追加到各参数的值列表，返回追加的字符数。
		private int AppendRowValues(Xd reader, rVp<string, string> parameterColumns, rVp<string, string> parameterTypes, rVp<string, hhb> valueBuilders)
		{
			int size = 0;
			// Walks every typed parameter. A parameter missing from parameterColumns is skipped
			// through continue and adds nothing.
			hhg parameterNames = parameterTypes.O();
			while (parameterNames.vq())
			{
				string parameterName = (string)parameterNames.va();
				string type = parameterTypes.V(parameterName);
				if (!parameterColumns.ContainsKey(parameterName))
				{
					continue;
				}
				string columnName = parameterColumns.V(parameterName);
				int ordinal = reader.nn(columnName);
				string value;
				// Date types are parsed with IK.K and reformatted by Q for that type. Empty text
				// that fails OK.ip's check becomes null.
				if (this.H(type))
				{
					string text = reader.na(ordinal);
					if (!OK.ip(text))
					{
						IK date = IK.K(text);
						value = this.Q(date, type);
					}
					else
					{
						value = null;
					}
				}
				else if (OK.Ao(type, "binary"))
				{
					int length = 0;
					TV buffer = new TV();
					byte[] chunk = new byte[1024];
					int count;
					// Binary values are read in 1024-byte chunks until oa returns 0, then
					// converted to text through OK.iY and OK.pp.
					while ((count = reader.oa(ordinal, chunk, 0, chunk.Length)) > 0)
					{
						length += count;
						buffer.A(chunk, 0, count);
					}
					value = OK.pp(OK.iY(buffer.D(0, length), false), "ISO8859-1");
				}
				else
				{
					value = reader.na(ordinal);
				}
				hhb builder;
				if (valueBuilders.ContainsKey(parameterName))
				{
					builder = valueBuilders.V(parameterName);
				}
				else
				{
					builder = new hhb();
					valueBuilders.nk(parameterName, builder);
				}
				int start = builder.W();
				// Each entry ends with a comma that BuildBindingJson trims later. A null adds
				// "null," (5 characters), and abc adds "abc", (6) when escaping changes nothing.
				if (value == null)
				{
					builder.kE("null,");
				}
				else
				{
					builder.kE("\"").kE(OK.iM(value, false)).kE("\"").kE(",");
				}
				size += builder.W() - start;
			}
			return size;
		}

		// 生成绑定数据的 JSON。
		private string BuildBindingJson(rVp<string, string> parameterTypes, rVp<string, hhb> valueBuilders)
		{
			hhb json = new hhb();
			// Expects parameters named @1 to @n, with n equal to the type count, and each one must
			// already have a builder.
			int count = parameterTypes.m();
			json.kE("{");
			for (int i = 0; i < count; i++)
			{
				string key = "@" + (i + 1);
				string type = parameterTypes.V(key);
				hhb values = valueBuilders.V(key);
				// Trims the trailing comma in place, so the builder must not be appended to again
				// before it is cleared.
				values.B(values.W() - 1);
				// With two parameters of type T, the output has the form
				// {"1":{"type":"T","value":["5",null]},"2":{...}}, and the keys drop the @.
				json.kE("\"").kE(i + 1).kE("\"").kE(":").kE("{\"type\":").kE("\"").kE(type).kE("\"").kE(",").kE("\"value\"").kE(":[").kE(values.ToString()).kE("]}");
				if (i + 1 < count)
				{
					json.kE(",");
				}
			}
			json.kE("}");
			return json.ToString();
		}
		#endregion

		#region 语句构建
		// 生成与原始表列相同的临时表创建语句。
		protected internal gYb c(gAX temporaryTable, gYb statement)
		{
			lV tableInfo = null;
			string tableName = statement.m();
			// Looked up by lowercased name. Each listed column's metadata is copied into a
			// definition for the temporary table.
			if (this.tableInfos.ContainsKey(tableName.ToLower()))
			{
				tableInfo = this.tableInfos.V(tableName.ToLower());
			}
			gfX createStatement = new gfX(new hbS());
			createStatement.ra(temporaryTable);
			gfg<gfJ> columns = statement.ME();
			gfg<gfI> definitions = new gfg<gfI>();
			for (int i = 0; i < columns.m(); i++)
			{
				gfJ column = columns.D(i);
				gZS columnInfo = tableInfo.W(column.c(), column.i());
				// Columns without table info are left out of the temporary table.
				if (columnInfo == null)
				{
					continue;
				}
				gfI definition = new gfI();
				definition.A = columnInfo.MB();
				definition.X = "" + columnInfo.qB();
				definition.p = column.c();
				definition.caw = "" + columnInfo.qi();
				definition.O = gTT.u(columnInfo.S());
				definition.L = OK.AH(columnInfo.MR());
				definitions.Add(definition);
			}
			createStatement.c(definitions);
			return createStatement;
		}

		// 生成从临时表合并到目标表的语句，按主键匹配。
		private gYb BuildMergeFromTemporaryTable(gAX temporaryTable, gbT statement)
		{
			// Splits the gbN columns into key columns, where Xc holds, and value columns. Non-gbN
			// columns are dropped. At least one key is needed, because D(0) is read directly.
			gAX table = statement.MF();
			gfg<gfJ> columns = statement.ME();
			gfg<gfJ> valueColumns = new gfg<gfJ>();
			gfg<gfJ> keyColumns = new gfg<gfJ>();
			lV tableInfo = this.tableInfos.V(table.B().ToLower());
			for (int i = 0; i < columns.m(); i++)
			{
				gfJ column = columns.D(i);
				if (!(column is gbN))
				{
					continue;
				}
				if (tableInfo.Xc(column.c()))
				{
					keyColumns.Add(column);
				}
				else
				{
					valueColumns.Add(column);
				}
			}
			int j = 1;
			gbN keyColumn = (gbN)keyColumns.D(0);
			// A copy of the target table with the alias Target, so the condition and assignments
			// can name it apart from the temporary table.
			gAX target = new gAX(table.G(), table.O(), table.B(), "Target", table.A(), table.W(), table.Q(), table.K(), table.V(), table.e());
			gfq condition = new gfS(new gbN(target, keyColumn.c()), gSm.Hw, new gbN(temporaryTable, keyColumn.c()));
			// Each further key adds one more equality through gbf.S. For keys id and region,
			// Target.id is compared with the temporary table's id, and then Target.region with its
			// region.
			while (j < keyColumns.m())
			{
				gbN nextKey = (gbN)keyColumns.D(j);
				condition = new gfV(condition, gbf.S, new gfS(new gbN(target, nextKey.c()), gSm.Hw, new gbN(temporaryTable, nextKey.c())));
				j++;
			}
			gfg<gfJ> updateColumns = new gfg<gfJ>();
			gfg<gfJ> insertColumns = new gfg<gfJ>();
			for (int i = 0; i < valueColumns.m(); i++)
			{
				gfJ column = valueColumns.D(i);
				gfJ assignment = new gbN(target, column.c(), new gbN(temporaryTable, column.c()));
				updateColumns.Add(assignment);
				insertColumns.Add(assignment);
			}
			// Keys are inserted but never updated, so the update changes only value columns.
			for (int i = 0; i < keyColumns.m(); i++)
			{
				gfJ column = keyColumns.D(i);
				gfJ assignment = new gbN(target, column.c(), new gbN(temporaryTable, column.c()));
				insertColumns.Add(assignment);
			}
			gfg<gbA> actions = new gfg<gbA>();
			actions.Add(new gbX(insertColumns));
			actions.Add(new gbl(updateColumns));
			gbp merge = new gbp(null);
			merge.ra(target);
			merge.R(temporaryTable);
			merge.f(condition);
			merge.H(actions);
			return merge;
		}

		// 将插入语句改写为按主键匹配的合并语句。
		private gYb BuildMergeStatement(gbT statement)
		{
			// Rewrites an insert as a merge from a one-row select aliased Source. For example,
			// with key id and another column name, Source selects only id, the condition matches
			// Target.id to Source.id, the update sets name, and the insert sets id and name.
			gAX table = statement.MF();
			gfg<gfJ> columns = statement.ME();
			gfg<gfJ> updateColumns = new gfg<gfJ>();
			gfg<gfJ> insertColumns = new gfg<gfJ>();
			gfg<gfJ> keyColumns = new gfg<gfJ>();
			for (int i = 0; i < columns.m(); i++)
			{
				gfJ column = columns.D(i);
				gAX columnTable = column.IL();
				// A column with no table of its own is looked up under the statement's table.
				if (columnTable == null)
				{
					columnTable = table;
				}
				if (!(column is gbN))
				{
					continue;
				}
				string key = columnTable.B().ToLower();
				if (!this.tableInfos.ContainsKey(key))
				{
					// Columns of tables missing from tableInfos take no part in the update, the
					// insert or the match.
					continue;
				}
				lV tableInfo = this.tableInfos.V(key);
				gmO parameter = null;
				// When In() holds, the value is replaced by a new gmO built from IX().IU().
				if (column.In())
				{
					parameter = new gmO(column.IX().IU());
				}
				if (tableInfo.Xc(column.c()))
				{
					keyColumns.Add(column);
				}
				else if (parameter != null)
				{
					updateColumns.Add(new gbN(column.IL(), column.c(), parameter));
				}
				else
				{
					updateColumns.Add(column);
				}
				if (parameter != null)
				{
					insertColumns.Add(new gbN(column.IL(), column.c(), parameter));
				}
				else
				{
					insertColumns.Add(column);
				}
			}
			gfg<gfJ> sourceColumns = new gfg<gfJ>();
			for (int i = 0; i < keyColumns.m(); i++)
			{
				gfJ keyColumn = keyColumns.D(i);
				// Each key's value in the select is a new gmO built from that key's IX().IU().
				sourceColumns.Add(new gfb(keyColumn.c(), new gmO(keyColumn.IX().IU())));
			}
			gAY sourceSelect = new gAY(sourceColumns, null, null, null, null, false, null, null, false, null, null, false, null);
			gAX source = new gAX(sourceSelect, "Source");
			gAX target = new gAX(table.G(), table.O(), table.B(), "Target", table.A(), table.W(), table.Q(), table.K(), table.V(), table.e());
			int j = 1;
			gbN firstKey = (gbN)keyColumns.D(0);
			gfq condition = new gfS(new gbN(target, firstKey.c()), gSm.Hw, new gbN(source, firstKey.c()));
			while (j < keyColumns.m())
			{
				gbN nextKey = (gbN)keyColumns.D(j);
				condition = new gfV(condition, gbf.S, new gfS(new gbN(target, nextKey.c()), gSm.Hw, new gbN(source, nextKey.c())));
				j++;
			}
			gfg<gbA> actions = new gfg<gbA>();
			actions.Add(new gbX(insertColumns));
			actions.Add(new gbl(updateColumns));
			gbp merge = new gbp(null);
			merge.ra(target);
			merge.R(source);
			merge.f(condition);
			merge.H(actions);
			return merge;
		}
		#endregion

		#endregion

		#region 成员变量
		// 结果列名到列序号的映射。
		private hhN columnIndexes = null;
		/// <summary>
		/// Read by pv to decide whether result rows are kept or passed to D.
		/// </summary>
		private bool isMemoryTableSource = false;
		#endregion
	}
}
