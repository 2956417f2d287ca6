namespace DataProvider
{
	using System;

	/// <summary>
	/// A class that receives the parsed documents and turns each nested child
	/// document of the matching path into a row, together with the values taken
	/// from its parent document.
	/// </summary>
	internal sealed class RowWriter2 : ResponseFeeder, BsonCallbacks
	{
		/// <summary>
		/// The data handling resource.
		/// </summary>
		private readonly object[] rowValues;
		private readonly QueryTreeBuilder parser;
		private readonly PathNode table;
		private PathNode[] parentColumns;
		private PathNode[] childColumns;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal RowWriter2(ConnectionSettings connection, IMessageQueue services, PathNode table, PathNode[] resultSetColumns, PathNode[] leftMatchColumns) : base(connection, services)
		{
			this.table = table;

			parser = new QueryTreeBuilder((BsonCallbacks) this);
			childColumns = resultSetColumns;
			parentColumns = leftMatchColumns;
			rowValues = new object[childColumns.Length + parentColumns.Length];
		}

		/// <summary>
		/// Feeds the received bytes to the parser.
		/// </summary>
		public override void Feed(byte[] array, int index, int len)
		{
			parser.Feed(array, index, len);
		}

		/// <summary>
		/// A method to handle a new child element nested within another JSON document
		/// at the specified level.
		/// </summary>
		public void OnToken(string value)
		{
		}

		/// <summary>
		/// A method to handle the end of a JSON document.
		/// </summary>
		public void PopNode(string value)
		{
			if (null == value)
			{
				int b = parser.GetChildren().Count();
				QueryNode p = parser.GetChildren().Get(b - 1);
				QueryNode refchild = NodeValueHelpers.FindMatchingNode(p, table);

				// Documents without the child path give no rows and stay in the parser's list.
				if (null != refchild)
				{
					// Clears values left from the previous document before the parent columns fill
					// the shared row.
					for (int i = 0; i < rowValues.Length; i++)
					{
						rowValues[i] = null;
					}
					for (int i = 0; i < this.parentColumns.Length; i++)
					{
						NodeValueHelpers.FillValue(rowValues, p, this.parentColumns[i], context.StrictMode, context.SerializeDateTimeAsUnixTs);
					}
					for (int i = 0; i < refchild.Children.Count(); i++)
					{
						// Each child row starts from a copy of the parent values, so children do
						// not overwrite one another.
						object[] rwargs = new object[rowValues.Length];
	
						Array.Copy(rowValues, 0, rwargs, 0, rwargs.Length);
						QueryNode resultChild = refchild.Children.Get(i);
						QueryNode indexChild = new QueryNode();
						indexChild.Offset = 16;
						indexChild.Name = "_index";
						// One-based position of the child in its array, for example the third
						// element gives "3".
						indexChild.Text = "" + (i + 1);
						resultChild.Children.Add(indexChild);
						// Types other than 3 and 4 are scalar elements; they get a child named
						// after the array so they can be read like a field.
						if (resultChild.Offset != 3 && resultChild.Offset != 4)
						{
							QueryNode kid = new QueryNode();
							kid.Offset = resultChild.Offset;
							kid.Name = resultChild.Parent.Name;
							kid.Text = resultChild.Text;
							resultChild.Children.Add(kid);
						}
						for (int j = 0; j < childColumns.Length; j++)
						{
							NodeValueHelpers.FillValue(rwargs, resultChild, childColumns[j], context.StrictMode, context.SerializeDateTimeAsUnixTs);
						}
						this.batchTarget.Enqueue(rwargs);
					}
					// Drops the finished document so the parser's list does not grow over the
					// whole reply.
					p.Children.Clear();
					parser.GetChildren().Remove(p);
				}
			}
		}

		/// <summary>
		/// A method to handle the the matching expression, traversing a JSON 
		/// document tree pathway index by the array index and the document
		/// claim path.  This method is required by API.
		/// </summary>
		public void OnMarker(int index, string value)
		{
		}

		/// <summary>
		/// A method to handle the the matching expression, traversing a JSON 
		/// document tree pathway.
		/// </summary>
		public void PushNode(string value, int type)
		{
		}
	}

}
