using System;

namespace DataProvider
{
	/// <summary>
	/// One frame in the stack of traced operations; each node points to the operation that opened
	/// it, so popping just returns the parent.
	/// </summary>
	internal sealed class TraceNode
	{
		public TraceNode(ColumnSchemaRow aDelayState, string sQueryId, int nSequenceNumber) : this(aDelayState, sQueryId, null, nSequenceNumber)
		{
		}

		/// <summary>
		/// The parent is fixed at construction, so a node never moves in the stack; a new child is
		/// created instead.
		/// </summary>
		private TraceNode(ColumnSchemaRow aDelayState, string sQueryId, TraceNode parent, int nSequenceNumber)
		{
			this.queryUsed = aDelayState;
			this.description = sQueryId;
			this.parentOperation = parent;
			this.myId = nSequenceNumber;
		}

		/// <summary>
		/// Gets the unique id of the query.
		/// </summary>
		/// <returns>Unique id of the query</returns>
		public int GetLevel()
		{
			int retVal = this.myId;
			return retVal;
		}

		/// <summary>
		/// Gets id of the query in the form of text.
		/// </summary>
		/// <returns>ID in the form of text</returns>
		public string GetLevelText()
		{
			string retVal = StringUtil.vx(this.myId);
			return retVal;
		}

		/// <summary>
		/// Gets query description.
		/// </summary>
		/// <returns>Query description</returns>
		public string GetText()
		{
			string retVal = this.description;
			return retVal;
		}

		/// <summary>
		/// Gets the containing operation.
		/// </summary>
		/// <returns>Parent operation if any. Otherwise null.</returns>
		public TraceNode GetParent()
		{
			TraceNode retVal = this.parentOperation;
			return retVal;
		}

		/// <summary>
		/// Pushes a child query to the stack of processed operations.
		/// </summary>
		/// <param name="aDelayState">Query we are going to process.</param>
		/// <param name="sQueryId">Short description of the query (just a few words).</param>
		/// <param name="nSequenceNumber">Unique sequence number of the query used to identify it.</param>
		/// <returns>Pushed operation.</returns>
		public TraceNode CreateChild(ColumnSchemaRow aDelayState, string sQueryId, int nSequenceNumber)
		{
			TraceNode retVal = new TraceNode(aDelayState, sQueryId, this, nSequenceNumber);
			return retVal;
		}

		/// <summary>
		/// Gets the containing operation.
		/// </summary>
		/// <returns>Parent operation if any. Otherwise null.</returns>
		public TraceNode Pop()
		{
			TraceNode retVal = this.parentOperation;
			return retVal;
		}

		/// <summary>
		/// Returns string representation of the operations, i.e. the query, the type
		/// of operation etc.
		/// </summary>
		/// <returns>String representation of the operation.</returns>
		public override string ToString()
		{
			// A null query becomes empty text so it is simply left out below.
			string sQuery = (this.queryUsed != null) ? this.queryUsed.ToString() : "";
			string retVal = this.GetLevelText();
			bool sUnused = StringUtil.vO(this.description);

			// The description is wrapped in brackets only when present, e.g. "3: [fetch]".
			if (!sUnused)
			{
				retVal = retVal + ": [" + this.description + "]";
			}

			sUnused = StringUtil.vO(sQuery);

			// The query goes on its own indented line, e.g. "3: [fetch]\r\n\t(query): ...".
			if (!sUnused)
			{
				retVal = retVal + "\r\n\t(query): " + sQuery;
			}

			return retVal;
		}

		/// <summary>
		/// Unique sequence number, helps to identify specific query.
		/// </summary>
		private int myId;

		/// <summary>
		/// Short query description.
		/// </summary>
		private string description;

		/// <summary>
		/// Query, which is to be processed.
		/// </summary>
		private ColumnSchemaRow queryUsed;

		/// <summary>
		/// Operation, which invoked this query.
		/// </summary>
		private TraceNode parentOperation;
	}
}
