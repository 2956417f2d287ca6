/*
 * Runs an insert-style operation with HttpMethod "post" and picks one of two paths. When
 * FindTableReference returns a statement, ExecuteInsert passes resultKey to the connection's
 * RecordOperator, hands the result to Insert, routes rows to InsertRow and finishes with
 * ConnectorUtil.Am. Otherwise ConfigureOperation prepares the request, rows go to CompleteRow, and
 * the count given to ResultWriter comes from PendingOperations or emitDefaultRow. Insert and
 * InsertRow throw unless overridden, so a subclass that reaches the first path overrides both.
 */
namespace ProviderMetadata {
	internal abstract class InsertableSourceBase : CoreCommand, IOperationSink, IRecordOperation, IDeleteRunner {
		protected internal RecordOperator recordOperator;
		protected internal string resultKey;
		protected internal ColumnMappingList<OperationContext> PendingRows = new ColumnMappingList<OperationContext>();
		protected internal ResultColumn[] ColumnList = null;
		protected internal bool emitDefaultRow = false;

		public virtual void Initialize7(ExecutionContext connProps) {
			InitializeWithPost(connProps);
			ExecuteInsert();
		}

		public virtual void InitializeWithPost(ExecutionContext connProps) {
			Initialize(connProps);
			this.Path = "/";
			base.HttpMethod = "post";
		}

		public virtual void ExecuteInsert() {
			// A non-null result sets recordOperator, which later makes ProcessRow call InsertRow
			// instead of CompleteRow.
			SqlStatement filterNode = FindTableReference(Query);
			if (filterNode != null) {
				this.resultKey = filterNode.n();
				recordOperator = Connection.GZ();
				OperationResult serverRecord;
				try {
					// When StringHelper.Tm holds for resultKey, recordOperator.S is not called and
					// Insert receives null.
					serverRecord = StringHelper.Tm(this.resultKey) ? null : recordOperator.S(new OperationRequest(this.resultKey));
				} catch (System.Exception e) {
					// Any exception from the lookup is rethrown as a ConnectorException built from
					// ExceptionHelper.O(e).
					throw new ConnectorException(ExceptionHelper.O(e));
				}
				Insert(serverRecord);
			} else {
				ConfigureOperation();
			}

			// The operation runs on either path, but only when Registry is set.
			if (Registry != null) {
				this.Settings.BX(ObjectId);
				this.Settings.h(this.Path);
				this.Settings.C(base.HttpMethod);
				ApplyOperation(Registry, Properties, this, this.Settings);
			}

			// With a record operator, ColumnList and PendingRows go to ConnectorUtil.Am. Without
			// one, PendingOperations' IE() count goes to ResultWriter.f, and emitDefaultRow passes
			// 1 only when that count is 0.
			if (recordOperator != null) {
				ConnectorUtil.Am(ColumnList, recordOperator, PendingRows);
			} else {
				if (PendingOperations.IE() > 0) {
					ResultWriter.f(Request, PendingOperations.IE());
					ResultWriter.R(Request, PendingOperations);
				} else if (emitDefaultRow) {
					ResultWriter.f(Request, 1);
				}
			}
		}


		/// <summary>
		/// Returns statement.xM().O() when statement.t() is a RowSource and null otherwise; null
		/// sends ExecuteInsert to ConfigureOperation.
		/// </summary>
		public virtual SqlStatement FindTableReference(SqlQuery statement) {
			SqlStatement filterNode = statement.t();
			if (filterNode is RowSource) {
				return statement.xM().O();
			} else {
				return null;
			}
		}

		public virtual void Insert(OperationResult serverRecord) {
			throw new JsonStreamException("Generic Insert", "You must override this method.");
		}

		public virtual void InsertRow(OperationContext doc) {
			throw new JsonStreamException("Generic Insert", "You must override this method.");
		}

		/// <summary>
		/// Routing depends only on whether ExecuteInsert set recordOperator.
		/// </summary>
		public virtual void ProcessRow(OperationContext doc) {
			if (recordOperator != null) {
				InsertRow(doc);
			} else {
				CompleteRow(doc);
			}
		}


		public virtual void CompleteRow(OperationContext doc) {
			Request.Jo();
		}

		public string GetDefaultValue() {
			string currentTableName = null;
			return currentTableName;
		}

		public abstract void ConfigureOperation();
	}
}
