/*
 * Base for insert operations driven by Accept: InitializeRequest sets the request up as a POST to
 * "/", then SendInsert chooses a path. When ResolveSource yields a row, its name becomes Location
 * and a reader on it is passed to BindTarget, which subclasses must override. Otherwise the
 * abstract PrepareInsert runs instead. After operation settings are applied, a bound Target gets
 * its column result set built under a shared lock. Without a Target, pending requests are written
 * out, or a count of one if IsEmpty is set. Track sends each record to InsertRecord or SkipRecord
 * depending on Target.
 */
using System;
using System.Threading;

namespace DataProvider {
	internal abstract class InsertHandler : S3OperationBase, IEventSink, IIdentified, SLD {

		#region Members

		protected internal ResultList<AttributeCollection2> Records = new ResultList<AttributeCollection2>();
		protected internal string	Location;
		protected internal BulkRowsTableManager Target;
		protected internal ConnectionSettings5[] KeyFields = null;

		protected internal bool		IsEmpty = false;

		/// <summary>
		/// Static, so result-set building is serialized across every handler instance, not just
		/// within one.
		/// </summary>
		private static object syncRoot = new object();
		#endregion

		protected InsertHandler() {
		}

		#region Methods

		public abstract void PrepareInsert();
		
		public virtual void Accept(RequestContext request) {
			InitializeRequest(request);
			SendInsert();
		}
		
		public virtual void InitializeRequest(RequestContext request) {
			Initialize(request);
			resourcePath = "/";
			httpVerb = "post";
		}
		
		public virtual void SendInsert() {
			ColumnSchemaRow source = ResolveSource(query);
			if (source != null) {
				Location = source.F();

				Target = connection.GetSessionInfo();
				DataReaderBase reader;
				try {
					reader = StringUtil.vO(Location) ? null : Target.OpenReader(QualifiedName.Begin(Location).U());
				} catch (Exception ex) {
					// Any failure while opening the reader is rethrown as a ParseException built
					// from the original error.
					throw new ParseException(ExceptionFormatter.T(ex));
				}
				BindTarget(reader);
			} else {
				PrepareInsert();
			}

			if(operationFactory != null) {
				opSettings.TZ(operationName);
				opSettings.A(resourcePath);
				opSettings.U(httpVerb);
				ApplyOperationSettings(operationFactory, settings, this, opSettings);
			}

			if(Target != null) {
				bool lockTaken = false;
				try {
					Monitor.Enter(syncRoot, ref lockTaken);
					ConnectionHelper.BuildColumnResultSet(KeyFields, Target, Records);
				} finally {
					if(lockTaken) {
						Monitor.Exit(syncRoot);
					}
				}
			} else {
				if(pendingRequests.Length() > 0) {
					BatchResultWriter.WriteAffectedCount(context, pendingRequests.Length());
					BatchResultWriter.WriteRecords(context, pendingRequests);
				} else {
					if(IsEmpty) {
						BatchResultWriter.WriteAffectedCount(context, 1);
					}
				}
			}

		}
		
		public virtual ColumnSchemaRow ResolveSource(ParsedStatement statement) {
			ColumnSchemaRow node = statement.GetNode();
			// Only a SqlLiteralValue node yields a source; every other node leads to
			// PrepareInsert.
			if(node is SqlLiteralValue) {
				return statement.AsWhere().q();
			} else {
				return null;
			}
		}
		
		public virtual void BindTarget(DataReaderBase reader) {
			throw new DetailedException("Generic Insert", "You must override this method.");
		}
		
		public virtual void InsertRecord(AttributeCollection2 record) {
			throw new DetailedException("Generic Insert", "You must override this method.");
		}

		public virtual void Track(AttributeCollection2 record)	{
			if(Target != null) {
				InsertRecord(record);
			} else {
				SkipRecord(record);
			}
		}
		
		public virtual void SkipRecord(AttributeCollection2 record) {
			context.Oh();
		}

		public string GetIdentifier() {
			return null;
		}

		#endregion

	}
}
