namespace QueryEngine
{
	/// <summary>
	/// A result set subclass that tracks progress through a large
	/// result set.
	/// </summary>
	internal class TracingResultSet : RowSetDecorator, IBinaryResultSet
	{
		/// <summary>
		/// A connection reference to log progress on.
		/// It is declared as protected so that subclasses can take advantage of
		/// it too.
		/// </summary>
		protected internal IConnectionSettings connection;

		/// <summary>
		/// the active reporter that this result set will notify
		/// of the rows that are read
		/// </summary>
		protected internal TelemetryReporter traceSink;

		/// <summary>
		/// basic constructor ... nothing interesting here.  Just makes
		/// sure that we've got the resources that we need to count
		/// the rows that we read
		/// </summary>
		/// <param name="settings">our connection object</param>
		/// <param name="source">The result set to read from</param>
		/// <param name="reporter">the current progress reporter</param>
		protected internal TracingResultSet(IConnectionSettings settings, DbConnection2 source, TelemetryReporter reporter)
			: base(source)
		{
			connection = settings;
			traceSink = reporter;
		}

		/// <summary>
		/// Overrides the next method to make sure that we count the rows
		/// that are read.
		/// </summary>
		/// <returns>true if the result set truly moved</returns> 
		public override bool MoveNext()
		{
			bool moved;
			if (base.MoveNext())
			{
				if (traceSink != null)
				{
					// Each row that truly moved is reported as one unit of usage under category 3.
					traceSink.RecordUsage(connection, 3, 1);
				}
				moved = true;
			}
			else
			{
				moved = false;
			}
			return moved;
		}

		/// <summary>
		/// Releases our resources, calls the base, and then nulls out
		/// our variables.
		/// </summary>
		public override void Dispose()
		{
			// The base is disposed first, while the connection and reporter are still set.
			base.Dispose();
			connection = null;
			traceSink = null;
		}

		/// <summary>
		/// Determines if the column at a specific point in the result set
		/// is a stream.
		/// </summary>
		/// <param name="column">the zero-based column index</param>
		/// <param name="row">The zero-based row index</param>
		/// <returns>whether or not the result set's contents are issued as a stream</returns> 
		public bool IsStream(int column, int row)
		{
			bool isStream;
			if (inner is IBinaryResultSet)
			{
				isStream = ((IBinaryResultSet) inner).IsStream(column, row);
			}
			else
			{
				isStream = false;
			}
			return isStream;
		}

		/// <summary>
		/// allows the consumers of this class to obtain the complete stream from the
		/// result set
		/// </summary>
		/// <param name="column">the zero-based index of the column to retrieve</param>
		/// <param name="data">the bytes of the stream</param>
		/// <param name="offset">the offset into the bytes</param>
		/// <param name="length">The length of the byte array</param>
		/// <param name="encoding">An Encoding that is used to write the stream</param>
		/// <returns>Whether or not obtaining this stream worked</returns>
		public bool TryGetStream(int column, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding)
		{
			// The cast throws when the inner set does not implement IBinaryResultSet.
			bool success = ((IBinaryResultSet) inner).TryGetStream(column, out data, out offset, out length, out encoding);
			return success;
		}
	}
}
