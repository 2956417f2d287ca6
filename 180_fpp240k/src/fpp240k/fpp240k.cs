/*
 * Collects rows of values for a statement against one table, splits them into numbered batches,
 * runs each batch and reports an outcome for it. Each executor's MP override builds one row from
 * columns, value lists or parameter expressions and appends it to a shared pending list. Yi then
 * calls CreateBatches, which hands that list to the subclass factory again and again until it is
 * drained. A failing batch halts the batches after it unless the options say otherwise, and
 * skipped batches still get a result reported.
 */
using System;

namespace fpp240k {
	internal abstract class BatchExecutor<TBatch> : NqX where TBatch : NAN {
		private string tableName;
		private LGe<LAT> columns;

		protected internal abstract TBatch CreateBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement);
		protected internal abstract LGe<LAT> GetColumns(LAw table);

		/// <summary>
		/// Lower-cases every column name into columnSet, so the later match in Ya ignores case.
		/// </summary>
		protected internal BatchExecutor(NGy statement, LGe<LAT> columns) : base(statement) {
			columnSet = new ese<string, object>();
			pendingRows = new LpZ<LpZ<object>>();
			this.columns = columns;

			LAw table = statement.Qb().p();
			tableName = table.p();

			using (LGH<LAT> enumerator = columns.T()) {
				while (enumerator.MoveNext()) {
					string name;

					name = enumerator.Current.L().ToLower();
					columnSet.n(name, name);
				}
			}
		}

		private ese<string, object> columnSet;
		private LpZ<LpZ<object>> pendingRows;

		protected internal void AddRow(LpZ<object> row) {
			pendingRows.Add(row);
		}

		/// <summary>
		/// Takes the first entry in parameters whose name matches the expression's name, with one
		/// leading "@" removed. When returnParameter is true it returns that parameter object
		/// rather than its value, and it throws when nothing matches.
		/// </summary>
		protected internal object ResolveParameter(eLf expression, eHH parameters, bool returnParameter) {
			string name = expression.L();

			if (!vG.nv(name) && name.StartsWith("@"))
				name = Npe.L(name, 1);

			object value = null;
			eHN match = null;

			using (LGH<eHN> enumerator = parameters.T()) {
				while (enumerator.MoveNext()) {
					eHN parameter = enumerator.Current;

					if (!Npe.O(name, parameter.K()))
						continue;

					value = parameter.u();
					match = parameter;

					// Values of type JA get jj called with 2 or 1, depending on whether the
					// parameter's d() is 17 or 5; any other d() leaves the value untouched.
					if (value is JA) {
						if (parameter.d() == 17)
							((JA) value).jj(2);
						else if (parameter.d() == 5)
							((JA) value).jj(1);
					}

					break;
				}
			}

			if (match == null)
				throw new System.Exception("Unable to bind the parameter @" + name);

			object result = returnParameter ? match : value;
			return result;
		}

		protected internal virtual void ExecuteBatch(TBatch batch, NBq options) {
			batch.S(false);
		}

		/// <summary>
		/// True only when the table names match under vG.Yo and the distinct lower-cased column
		/// names found in columnSet reach the count columnSet.p(). Repeats such as "Id" and "id"
		/// count once, so columns {a, b} against a table listing A, a, b, c give 2.
		/// </summary>
		protected internal override bool Ya(eKJ a) {
			LAw table = a.p();

			if (!vG.Yo(tableName, table.p()))
				return false;

			ese<string, object> seen = new ese<string, object>();
			int count = 0;

			// When GetColumns returns null, as ParameterBatchExecutor's does, this falls back to
			// the columns given to the constructor.
			using (LGH<LAT> enumerator = (GetColumns(table) ?? columns).T()) {
				while (enumerator.MoveNext()) {
					string name;

					name = enumerator.Current.L().ToLower();

					if (!columnSet.ContainsKey(name) || seen.ContainsKey(name))
						continue;

					seen.n(name, name);
					count++;
				}
			}

			bool result = count == columnSet.p();
			return result;
		}

		/// <summary>
		/// Builds one row with a value for each configured column, in the same order. kr() columns
		/// resolve their kF() expression as a parameter, while others read the entry at the same
		/// index from GetColumns(a), so that list must be at least as long as columns.
		/// </summary>
		protected internal override void MP(LAw a, eHH b, bool d) {
			LpZ<object> row = new LpZ<object>();

			for (int index = 0; index < columns.L(); index++) {
				LAT column = columns.B(index);
				object value = null;

				if (column.kr()) {
					eLf expression;

					expression = (eLf) column.kF();
					value = ResolveParameter(expression, b, d);
				} else {
					LAT source;

					source = GetColumns(a).B(index);

					if (!source.kQ()) {
						eLJ literal;

						literal = source.p();
						value = literal == null ? null : literal.m();
					}
				}

				row.Add(value);
			}

			AddRow(row);
		}

		/// <summary>
		/// An exception stops the batches that follow unless a.Ov() is NGO.PN. stoppedBySuccess is
		/// never set in this loop, so every skipped batch reports 0 for each of its rows, with a
		/// null error.
		/// </summary>
		protected internal override void Yi(NBq a) {
			bool stop = false;
			bool stoppedBySuccess = false;

			LpZ<TBatch> batches = CreateBatches(a);

			using (NfB<TBatch> enumerator = batches.u()) {
				while (enumerator.MoveNext()) {
					TBatch batch = enumerator.Current;
					int result = 0;
					System.Exception error = null;
					int rowCount = batch.H();

					if (!stop) {
						try {
							ExecuteBatch(batch, a);
						} catch (System.Exception ex) {
							error = ex;
							stoppedBySuccess = false;
							stop = a.Ov() != NGO.PN;
						}

						// On failure each row of the batch reports 0 together with the exception;
						// on success each row reports batch.FM(row).
						for (int row = 0; row < rowCount; row++)
							K(error == null ? batch.FM(row) : 0, error);
					} else {
						if (stoppedBySuccess)
							result = 1;

						for (int row = 0; row < rowCount; row++)
							K(result, error);
					}
				}
			}
		}

		/// <summary>
		/// The do-while calls CreateBatch at least once, even with nothing pending, and stops when
		/// pendingRows.Pc() reaches 0. CreateBatch must lower that value, or the loop never ends.
		/// Each batch gets H set to the drop in Pc() across its own call: 10 before and 4 after
		/// gives 6.
		/// </summary>
		protected internal LpZ<TBatch> CreateBatches(NBq options) {
			LpZ<TBatch> batches = new LpZ<TBatch>();
			int number = 0;

			int before;
			TBatch batch;

			do {
				before = pendingRows.Pc();
				BatchExecutor<TBatch> executor = this;
				int next = number + 1;
				number = next;
				batch = executor.CreateBatch(next, pendingRows, options, E().QF());
				batch.H(before - pendingRows.Pc());
				batches.Add(batch);
			} while (pendingRows.Pc() > 0);

			LpZ<TBatch> result = batches;
			return result;
		}
	}

	internal abstract class ValueBatchExecutor : BatchExecutor<NAH> {
		private LGe<LAs[]> valueRows;

		protected internal abstract NAH CreateValueBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement);

		/// <summary>
		/// valueRows stays null when the target lists columns through kw(); otherwise it holds the
		/// statement's value rows from MS().
		/// </summary>
		protected internal ValueBatchExecutor(NGy statement) : base(statement, statement.Qb().p().kw()) {
			valueRows = statement.Qb().p().kw().L() > 0 ? null : statement.Qb().MS().L();
		}

		protected internal override NAH CreateBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement) {
			NAH batch = CreateValueBatch(number, rows, options, statement);
			return batch;
		}

		protected internal override LGe<LAT> GetColumns(LAw table) {
			LGe<LAT> result = table.kw();
			return result;
		}

		/// <summary>
		/// With value rows, every eLf item of every value row is flattened into one single row, in
		/// order, and items of any other type are skipped. Literals of type eLp.PL become null.
		/// </summary>
		protected internal override void MP(LAw a, eHH b, bool d) {
			if (valueRows == null) {
				base.MP(a, b, d);
				return;
			}

			LpZ<object> row = new LpZ<object>();

			for (int rowIndex = 0; rowIndex < valueRows.L(); rowIndex++) {
				LAs[] values = valueRows.B(rowIndex);

				for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
					LAs item = values[valueIndex];

					if (!(item is eLf))
						continue;

					eLf expression = (eLf) item;
					object value;

					if (expression.B()) {
						value = ResolveParameter(expression, b, d);
					} else {
						eLJ literal = expression.kb();
						value = literal == null || literal.T() == eLp.PL ? null : literal.m();
					}

					row.Add(value);
				}
			}

			AddRow(row);
		}
	}

	internal sealed class DirectValueBatchExecutor : ValueBatchExecutor {
		protected internal DirectValueBatchExecutor(NGy statement) : base(statement) {}

		protected internal override NAH CreateValueBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement) {
			NAH batch = new HKJ(number, rows, options, statement);
			return batch;
		}
	}

	internal sealed class CommandValueBatchExecutor : ValueBatchExecutor {
		protected internal CommandValueBatchExecutor(NGy statement) : base(statement) {}

		protected internal override NAH CreateValueBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement) {
			NAH batch = new HKf(number, rows, options, statement);
			return batch;
		}

		/// <summary>
		/// Always passes true, so ResolveParameter puts the matching parameter objects themselves
		/// into the row.
		/// </summary>
		protected internal override void MP(LAw a, eHH b, bool d) {
			base.MP(a, b, true);
		}

		/// <summary>
		/// Replaces the base ExecuteBatch, so batch.S is not called here. A command built from
		/// batch.Qs() gets batch.Ql() through n before vQ runs.
		/// </summary>
		protected internal override void ExecuteBatch(NAH batch, NBq options) {
			HKH command = new HKH(batch.Qs(), false, options, E());
			command.n(batch.Ql(), 0, false);
			command.vQ();
		}
	}

	/// <summary>
	/// Peek and Dequeue on an empty queue throw InvalidOperationException, as
	/// System.Collections.Generic.Queue does.
	/// </summary>
	internal class StringQueue {
		public void Enqueue(string value) {
			items.Enqueue(value);
		}

		public void Dequeue() {
			items.Dequeue();
		}

		public string Peek() {
			string value = items.Peek();
			return value;
		}

		public int Count() {
			int count = items.Count;
			return count;
		}

		private System.Collections.Generic.Queue<string> items = new System.Collections.Generic.Queue<string>();
	}

	internal sealed class ParameterBatchExecutor : BatchExecutor<NAN> {
		private LGe<LAT> targetColumns;
		private LGe<eLf> parameters;

		protected internal ParameterBatchExecutor(NGy statement, LGe<LAT> columns, LGe<eLf> parameters) : base(statement, columns) {
			targetColumns = columns;
			this.parameters = parameters;
		}

		protected internal override NAN CreateBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement) {
			NAN batch = new HKp(number, targetColumns, rows, options, statement);
			return batch;
		}

		/// <summary>
		/// Builds one value for each parameter expression, in list order: B() expressions resolve
		/// as parameters, and the rest use their literal, with null for a missing one.
		/// </summary>
		protected internal override void MP(LAw a, eHH b, bool d) {
			LpZ<object> row = new LpZ<object>();

			using (LGH<eLf> enumerator = parameters.T()) {
				while (enumerator.MoveNext()) {
					eLf expression = enumerator.Current;
					object value;

					if (expression.B()) {
						value = ResolveParameter(expression, b, d);
					} else {
						eLJ literal;

						literal = expression.kb();
						value = literal == null ? null : literal.m();
					}

					row.Add(value);
				}
			}

			AddRow(row);
		}

		protected internal override LGe<LAT> GetColumns(LAw table) {
			LGe<LAT> result = null;
			return result;
		}
	}

	internal abstract class CallbackBatchExecutor : ValueBatchExecutor {
		protected internal abstract void BeforeExecute(NAH batch, NBq options);
		protected internal abstract bool ExecuteAndCheckStop(NAH batch, NBq options);
		protected internal abstract void ReportResult(int rowCount, int result, System.Exception error);

		/// <summary>
		/// Calls statement.FU with vG.p() before any batch is made.
		/// </summary>
		public CallbackBatchExecutor(NGy statement) : base(statement) {
			statement.FU(vG.p());
		}

		/// <summary>
		/// Reports once per batch rather than once per row. BeforeExecute runs for every batch,
		/// skipped ones included. A true return from ExecuteAndCheckStop stops later batches, and
		/// they then report 1. An executed batch reports 1 even when it threw, with the exception
		/// passed along.
		/// </summary>
		protected internal override void Yi(NBq a) {
			bool stop = false;
			bool stoppedBySuccess = false;

			LpZ<NAH> batches = CreateBatches(a);

			using (NfB<NAH> enumerator = batches.u()) {
				while (enumerator.MoveNext()) {
					NAH batch = enumerator.Current;

					BeforeExecute(batch, a);

					int result = 0;
					System.Exception error = null;
					int rowCount = batch.H();

					if (!stop) {
						try {
							batch.S(false);

							if (ExecuteAndCheckStop(batch, a)) {
								stop = true;
								stoppedBySuccess = true;
							}
						} catch (System.Exception ex) {
							error = ex;
							stoppedBySuccess = false;
							stop = a.Ov() != NGO.PN;
						}

						this.ReportResult(rowCount, 1, error);
					} else {
						if (stoppedBySuccess)
							result = 1;

						this.ReportResult(rowCount, result, error);
					}
				}
			}
		}

		public override int YZ(int a) {
			int result = base.YZ(a);
			return result;
		}
	}

	internal sealed class SingleResultBatchExecutor : CallbackBatchExecutor {
		public SingleResultBatchExecutor(NGy statement) : base(statement) {
			statement.FU(vG.p());
		}

		private System.Exception lastError;

		protected internal override NAH CreateValueBatch(int number, LpZ<LpZ<object>> rows, NBq options, NGy statement) {
			NAH batch = new NAO(number, rows, options, statement);
			return batch;
		}

		protected internal override void BeforeExecute(NAH batch, NBq options) {}

		protected internal override bool ExecuteAndCheckStop(NAH batch, NBq options) {
			bool stop = false;
			return stop;
		}

		/// <summary>
		/// Overwrites the stored error on every call, so after a run only the last batch's error,
		/// or null, is kept.
		/// </summary>
		protected internal override void ReportResult(int rowCount, int result, System.Exception error) {
			lastError = error;
		}

		/// <summary>
		/// Ignores its argument and returns 0 if the last reported batch failed, otherwise 1.
		/// </summary>
		public override int YZ(int a) {
			int result = lastError != null ? 0 : 1;
			return result;
		}

		/// <summary>
		/// Ignores its argument and returns the error kept by ReportResult.
		/// </summary>
		public override System.Exception Fj(int a) {
			System.Exception error = lastError;
			return error;
		}
	}
}
