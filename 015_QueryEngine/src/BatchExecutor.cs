/*
 * Queues command beans with their parameter lists, rewriting column values on the way in, then
 * runs the queue and records a result for each row. SetPosition sets two bit-flag modes. StoreWith
 * passes each bound or literal value through CallMode under the mode that matches the bean's
 * chosen spec, and clones the spec only when a value changes. GetKeys sends each bean to one
 * lazily created command per kind, catches ConnectionException per row, and writes a success flag,
 * error details and key values for each row into the results table. GetValueAt and GetError read
 * the arrays that the last GetKeys call left behind.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	// 複数の更新系コマンドをまとめて実行し、行ごとの結果を保持します。
	class BatchExecutor : IValueStore, IPositionSetter
	{
		// コンストラクタです。
		public BatchExecutor(ConnectionBase db)
		{
			this.db = db;
			// Both modes start at 0, and CallMode returns values unchanged at 0 until SetPosition
			// raises them.
			tableInsertParamMode = 0;
			tableUpdateParamMode = 0;
			beans = new Off<ColumnCheck>();
			binds = new Off<ParameterList>();
			hasNullValue = false;

			// hasNullValue turns on when TextUtil.e is true for any entry of this setting against
			// "NULL_VALUE". A null setting leaves it false, which disables the drop bits 4 and 8
			// in CallMode.
			string[] nullKinds = ConfigurationLookup.v.e(SettingKey.SupportedNullValues, null);
			if (nullKinds != null)
			{
				foreach (string kind in nullKinds)
				{
					if (TextUtil.e(kind, "NULL_VALUE"))
					{
						hasNullValue = true;
					}
				}
			}
		}

		// カラムのBINDモードを指定します。
		public void SetPosition(int kind, int mode)
		{
			// Kind 1 sets the insert mode and kind 2 the update mode; any other kind is ignored.
			if (1 == kind)
			{
				this.tableInsertParamMode = mode;
			}
			else if (2 == kind)
			{
				this.tableUpdateParamMode = mode;
			}
		}

		public void Store(ColumnCheck bean)
		{
			StoreWith(bean, null);
		}

		public void StoreWith(ColumnCheck bean, ParameterList bind)
		{
			// The update spec rN() is checked before the insert spec o(), and each applies only
			// when its mode is above 0. With both modes at 0 the bean is queued unchanged.
			ColumnSpec spec = null;
			if (tableUpdateParamMode > 0 && bean.rN() != null)
			{
				spec = bean.rN();
			}
			else if (tableInsertParamMode > 0 && bean.o() != null)
			{
				spec = bean.o();
			}

			if (spec != null)
			{
				ColumnSpec specClone = null;
				int removed = 0;
				IReferenceList<INode> column = spec.vv();
				int colSize = column.H();
				for (int i = 0; i < colSize; i++)
				{
					INode c = column.r(i);
					QueryParameter2 param;
					object tmp;
					// When vO() is true the value comes from the bound parameter, and a column
					// with no matching parameter is skipped. Otherwise column expressions and
					// columns without a literal schema are skipped, and a Null-kind literal yields
					// null.
					if (c.vO())
					{ // SimpleColumnの場合
						param = ConnectionHelper.p(bind, (ParameterMarker)c.vT());
						if (param != null)
						{
							tmp = param.a();
						}
						else
						{
							continue;
						}
					}
					else
					{
						param = null;
						if (c.vT() is ColumnExpr)
						{
							continue;
						}
						ColumnSchema literal = c.vT().vR();
						if (literal == null)
						{
							continue;
						}
						tmp = literal.j() == LiteralKind.Null ? null : literal.S();
					}

					// The mode matching the chosen spec is applied here.
					object objAfterMode = CallMode(tmp, spec == bean.rN() ? tableUpdateParamMode : tableInsertParamMode);

					// A different reference means CallMode converted or dropped the value. The
					// spec is cloned once, at the first such change, and later edits go to that
					// clone.
					if (objAfterMode != tmp)
					{
						if (specClone == null)
						{
							specClone = CloneObject(spec);
						}
						// On the sentinel the column and its marker leave the clone, and removed
						// counts them so later positions in the shortened list shift down.
						if (J == objAfterMode)
						{
							specClone.vR().Remove((ParameterMarker)c.vT());
							specClone.vv().Remove(c);
							removed++;
						}
						else
						{
							// A simple column hands the converted value to its bound parameter. A
							// literal column is replaced only when the result is null or ""; any
							// other result leaves it as is.
							if (c.vO())
							{ // SimpleColumnの場合
								param.C(objAfterMode);
							}
							else
							{
								ColumnSchema nulParam;
								if (objAfterMode == null)
								{
									nulParam = ColumnSchema.p();
								}
								else if ("".Equals(objAfterMode))
								{
									nulParam = ColumnSchema.C(); // 空白
								}
								else
								{
									continue;
								}
								// Worked example: after one earlier removal, original column 3 is
								// written at clone index 2.
								specClone.vv().e(i - removed, new ColumnExpr(c.C(), c.S(), new ParameterMarker(nulParam)));
							}
						}
					}
				}

				// A new ColumnCheck is built only when a clone exists; otherwise the original bean
				// is queued.
				if (specClone != null)
				{
					bean = new ColumnCheck(bean.H(), specClone, bean.F());
				}
			}

			// beans and binds stay aligned by index, and GetKeys reads them as pairs.
			beans.Add(bean);
			binds.Add(bind);
		}

		/// <summary>
		/// Forgets the cached key columns so the next GetKeys looks them up again; updateArray and
		/// ex keep the previous results.
		/// </summary>
		public void Clear2()
		{
			beans.Clear();
			binds.Clear();
			paramKeys = null;
		}

		// 蓄積したコマンドを実行し、更新件数の配列を返します。
		public int[] GetKeys()
		{
			// The result arrays are rebuilt on every call. A row whose bean matches no kind keeps
			// 0 and no error.
			int n = beans.S();
			updateArray = new int[n];
			ex = new ConnectionException[n];

			// Each kind's command is created on first use, bound to db, and reused for later rows
			// of that kind.
			CommandBase insertExecute = null;
			CommandBase updateExecute = null;
			CommandBase deleteExecute = null;
			CommandBase upsertExecute = null;
			for (int i = 0; i < n; i++)
			{
				ColumnCheck bean = beans.PQ(i);
				CommandBase execute;
				ParameterList bind = binds.PQ(i);
				// Kinds are tested in the order o, rN, B, e, and the first non-null one decides.
				if (bean.o() != null)
				{ // insert
					if (insertExecute == null)
					{
						insertExecute = new TableExportCommand();
						insertExecute.G(1);
						insertExecute.d(db);
					}
					execute = insertExecute;
				}
				else if (bean.rN() != null)
				{ // update
					if (updateExecute == null)
					{
						updateExecute = new WriteStatement();
						updateExecute.d(db);
					}
					execute = updateExecute;
				}
				else if (bean.B() != null)
				{ // delete
					if (deleteExecute == null)
					{
						deleteExecute = new DeleteStatement();
						deleteExecute.d(db);
					}
					execute = deleteExecute;
				}
				else if (bean.e() != null)
				{ // upsert
					if (upsertExecute == null)
					{
						upsertExecute = new UpsertStatement();
						upsertExecute.d(db);
					}
					execute = upsertExecute;
				}
				else
				{
					execute = null;
				}

				IResultSet result = null;
				if (execute != null)
				{
					// The shared command is reconfigured with each row's bean and reloads its
					// settings before it runs with that row's parameters.
					execute.G(1);
					execute.cD(bean);
					execute.LoadSettings();

					try
					{
						// The result's GetFieldCount becomes the row count. A ConnectionException
						// records 0 and the exception; any other exception leaves GetKeys.
						result = execute.cX(bind);
						updateArray[i] = result.GetFieldCount();
					}
					catch (ConnectionException sqle)
					{
						updateArray[i] = 0;
						ex[i] = sqle;
					}
					finally
					{
						// Errors from Close are ignored so they do not replace the row's recorded
						// outcome.
						if (result != null)
						{
							try
							{
								result.Close();
							}
							catch (System.Exception)
							{
							}
						}
					}
				}
			}

			// Key columns come from the cache or from the first queued bean; they are null when
			// the queue is empty.
			ColumnSet paramKeys = GetParamKeys();
			BulkRowsTable metaData = db.GetQueryBuilder();

			// An existing results table is emptied; otherwise it is created from the key columns,
			// or from null when there are none.
			if (metaData.TableExists(BulkRowsTable.ResultsTableName))
			{
				metaData.ClearRows(BulkRowsTable.ResultsTableName);
			}
			else
			{
				metaData.CreateResultsTableWith(paramKeys == null ? null : paramKeys.o());
			}

			for (int i = 0; i < updateArray.Length; i++)
			{
				NodeList paramKeyM = new NodeList();
				// A count above 0 is written as "true". Any 0, including rows never run, is
				// written as "false", followed by the code and text when an exception exists.
				if (updateArray[i] > 0)
				{ //正常データ
					paramKeyM.Add("true");
				}
				else
				{ //異常データ
					paramKeyM.Add("false");
					if (ex[i] != null)
					{
						paramKeyM.Add(ex[i].j()); //SQL Code
						paramKeyM.Add(StringHelper.Cd(ex[i])); //SQL Error
					}
				}
				if (paramKeys != null && paramKeys.k() > 0)
				{
					// The row is padded with nulls up to the table width, then one key value per
					// key column is appended from the first attribute entry. Worked example: a
					// failure with code and text has 3 values, so a width of 5 adds two nulls.
					int paramKeyArrayLength = metaData.AppendResultColumns(null).Length;
					for (int j = paramKeyM.n(); j < paramKeyArrayLength; j++)
					{
						paramKeyM.Add(null);
					}

					Off<IEntry> currentbeans = db.GetAttributes().L();
					if (currentbeans != null && currentbeans.S() > 0)
					{
						IEntry currentbean = currentbeans.PQ(0);
						for (int j = 0; j < paramKeys.k(); j++)
						{
							paramKeyM.Add(currentbean.hA(paramKeys.H(j)));
						}
					}
				}
				metaData.AlterTable(BulkRowsTable.ResultsTableName, paramKeyM);
			}
			// The caller receives the same array that GetValueAt reads, not a copy.
			int[] returnUpdateArray = updateArray;
			return returnUpdateArray;
		}

		// 各実行に対する更新カウントを返却します。
		public int GetValueAt(int index)
		{
			int returnInt;
			// Returns 0 before any GetKeys call or for an index past the end.
			if (updateArray != null && index < updateArray.Length)
			{
				returnInt = updateArray[index];
			}
			else
			{
				returnInt = 0;
			}

			return returnInt;
		}

		// 各実行に対する例外情報を返却します。
		public System.Exception GetError(int index)
		{
			System.Exception returnEx;
			// Returns null before GetKeys, past the end, and for rows that succeeded or never ran.
			if (ex != null && index < ex.Length)
			{
				returnEx = ex[index];
			}
			else
			{
				returnEx = null;
			}

			return returnEx;
		}

		// 蓄積したレコード数を返します。
		public int GetSize()
		{
			int recordSize;
			if (beans != null)
			{
				recordSize = beans.S();
			}
			else
			{
				recordSize = 0;
			}

			return recordSize;
		}

		/// <summary>
		/// Copies the column and marker lists of an IBulkInsert or IBulkUpdate spec into a new spec
		/// of the same type, sharing the elements. Any other spec is returned itself, so later
		/// edits change the original.
		/// </summary>
		private static ColumnSpec CloneObject(ColumnSpec source)
		{
			ColumnSpec cloneRef;
			if (source is IBulkInsert)
			{
				cloneRef = new IBulkInsert(source.vA());
			}
			else if (source is IBulkUpdate)
			{
				cloneRef = new IBulkUpdate(source.vA());
			}
			else
			{
				return source;
			}

			int size = source.vv().H();
			IReferenceList<INode> CompoundColumnList_clone = new IReferenceList<INode>();
			for (int i = 0; i < size; i++)
			{
				CompoundColumnList_clone.Add(source.vv().r(i));
			}

			IReferenceList<ParameterMarker> paramList = cloneRef.vR();
			size = source.vR().H();
			for (int i = 0; i < size; i++)
			{
				paramList.Add(source.vR().r(i));
			}

			cloneRef.vD(CompoundColumnList_clone);
			cloneRef.vw(source.vK());
			cloneRef.vI(source.vP());
			return cloneRef;
		}

		// KEY列情報取得
		private ColumnSet GetParamKeys()
		{
			ColumnSet t;
			// Computed once and cached until Clear2. It fetches the table columns for the first
			// bean's identity and keeps those whose ce() is true.
			if (paramKeys == null && beans.S() > 0)
			{
				ColumnCheck bean = beans.PQ(0);
				IQueryClause identify = bean.U().vK();

				t = new ColumnSet();
				ColumnSet updateParamKeys = db.GetColumnSet(identify.t(), identify.L(), identify.a());

				for (int i = 0; i < updateParamKeys.k(); i++)
				{
					ColumnDefinition metaColumn = updateParamKeys.W(i);
					if (metaColumn.ce())
					{
						t.y(metaColumn);
					}
				}
				paramKeys = t;
			}
			return paramKeys;
		}

		// カラムにBIND設定されたモードを反映する。
		private object CallMode(object b, int mode)
		{
			// Bits: 1 turns null into "", and 2 turns "" into null. With hasNullValue, bit 4 (for
			// null) or bit 8 (for "") returns the sentinel J first. Worked example: mode 5 maps
			// null to J, or to "" without hasNullValue.
			if (mode > 0)
			{
				if (b == null)
				{ //Nullの場合
					if (hasNullValue && (mode & 4) > 0)
					{
						return J;
					}
					//NULL変換
					if ((mode & 1) > 0)
					{
						b = "";
					}
				}
				else if ("".Equals(b))
				{ //空白値の場合
					if (hasNullValue && (mode & 8) > 0)
					{
						return J;
					}
					//空値変換
					if ((mode & 2) > 0)
					{
						b = null;
					}
				}
			}
			return b;
		}

		private ConnectionBase db;
		private Off<ColumnCheck> beans = null;
		private Off<ParameterList> binds = null;
		/// <summary>
		/// Filled by GetKeys, with one slot for each queued row.
		/// </summary>
		private int[] updateArray = null;
		private ConnectionException[] ex = null;

		// DB NULL 対応フラグ。
		private bool hasNullValue;
		private int tableInsertParamMode;
		private int tableUpdateParamMode;

		private ColumnSet paramKeys;

		/// <summary>
		/// Compared by reference only, to signal that a column should be removed.
		/// </summary>
		private static object J = new object();
	}

}
