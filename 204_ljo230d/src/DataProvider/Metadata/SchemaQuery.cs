using System;

namespace DataProvider.Metadata
{
	/// <summary>
	///  Container class for metadata database objects.
	/// </summary>
	internal class SchemaQuery {
		// {{begin field

		/// <summary>
		/// DB command statement.
		/// </summary>
		private readonly RowsetSource command;

		/// <summary>
		/// Parameter list for command statement.
		///
		/// Might be null, it depends on command statement.
		/// </summary>
		private readonly ParameterCollection parameters;

		/// <summary>
		/// Statement which prepares the command statement with specified parameters.
		/// </summary>
		private DbStatement statement;

		/// <summary>
		/// Statement to produce the response data.
		/// </summary>
		private RecordReader reader;

		// end field}}


		// {{begin constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public SchemaQuery(RowsetSource dbCmd, ParameterCollection cmdParams) {
			this.command = dbCmd;
			this.parameters = cmdParams;
		}

		// end constructor}}


		// {{begin method

		/// <summary>
		/// Prepare the command statement and execute it with the parameters.
		/// </summary>
		public RecordReader Execute(DbSession scopeStrategy) {
			// The statement is kept in a field so Dispose can release it after the caller has
			// finished with the reader.
			this.statement = scopeStrategy.ds(new ExecutionOptions(command, 1));
			// The reader is kept as well; it must stay open while the caller reads rows and is
			// closed only by Dispose.
			this.reader = scopeStrategy.sI(statement, parameters, 0);

			RecordReader query = reader;

			return query;
		}

		/// <summary>
		/// Release resources.
		/// 
		/// Dispose reader and command statement resources.
		/// </summary>
		public void Dispose() {
			// Dispose reader.
			if (null != reader) {
				try {
					// Failures while closing are swallowed so that the statement below is still
					// released.
					reader.eU();
				} catch (Exception) {
					// exception should not be threw out.
				}// end try-catch
			} // end if

			// Dispose command statement.
			if (null != statement) {
				try {
					// The statement is released after the reader, because the reader was produced
					// from it.
					statement.fH();
				} catch (Exception) {
					// exception should not be threw out.
				}// end try-catch
			} // end if
		}

		// end method}}
	}
}
