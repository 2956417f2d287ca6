/*
 * Writes an operation's output columns as a JSON collection result in feed mode, replacing the
 * column map with those output columns. When there are no rows and no output columns it only sets
 * status 204. Otherwise its status is 200, or 400 on error, whatever the HTTP method.
 */
using App.Records;
namespace App.Records
{
	internal sealed class CollectionResultWriter: JsonFeedWriter
	{
		public override void Initialize(IRequestSettings a)
		{
		    base.Initialize(a);
		    IsStreaming = false;
		    this.ResourceName = "Collection("+SchemaNamespace + "." + EntityName+"Output)";
            
			bool bIII = Operation == null;
			if(!bIII)
			{
				ColumnMap.Clear();
                
				for(int i=0; i < Operation.OutputColumns.Count(); i++)
				{
					ColumnInfo j = (ColumnInfo) Operation.OutputColumns.Get(i);
					string v = j.Name;
					string z = j.Alias;
					bIII = !DataHelper.IsNullOrEmpty(z);
					if(!bIII)
					{
						z = j.Name;
					}
					string aa = j.DataType;
					ColumnMap.Put(v.ToLower(), new AtomFeedWriter.ColumnMapping(z, aa));
				}
			}
		}
		
        public override void WriteStart(IRequestSettings a)
        {
			// Status 204 applies only when nothing was flushed, an operation exists without output
			// columns, and no entry was written.
			bool bIII = HeaderFlushed || Operation == null || (Operation.OutputColumns != null && Operation.OutputColumns.Count() != 0) || EntryOrdinal > 0;
			if(!bIII)
			{
				DataItem j = a.GetItem("_response");
				bIII = j == null;
				if(!bIII)
				{
					j.Set("statuscode", "" + 204);
				}
			}
			else
			{
				base.WriteStart(a);
			}
		}
		
		protected internal override void SetResponseStatus(IRequestSettings a, bool i)
        {
			DataItem j = a.GetItem("_response");
			bool bIII = j == null;
			if(!bIII)
			{
				bIII = !i;
				if(!bIII)
				{
					j.Set("statuscode", "400");
				}
				else
				{
					j.Set("statuscode", "200");
				}
			}
		}

	}
}
