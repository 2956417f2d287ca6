/*
 * Turns a select statement into a find command document. Initialize must run first: it copies the
 * statement's ORDER BY keys, limit and offset into fields that GetOpeningBytes then writes as
 * sort, limit and skip, alongside the optional filter and the projection.
 */
using System;

namespace DataProvider
{
	internal sealed class FindCommand : QueryTranslatorBase
	{
		private Collection<FilterNode> sortKeys = new Collection<FilterNode> ();

		protected internal FindCommand (IDataSource c, ConnectionSettings it) : base (c, it)
		{
		}

		protected internal override void Initialize (CacheScope saf)
		{
			base.Initialize (saf);
			SelectStatement statement = (SelectStatement)(object)Request;
			setSortKeys (statement.GetOrderBy ());

			Depth = statement.GetLimit ();
			LastIndex = statement.GetOffset ();
		}

		protected internal override byte[] GetOpeningBytes ()
		{
			BsonDocumentWriter msb = new BsonDocumentWriter (null);
			msb.BeginDocument ();
			msb.BeginElement ("find", 2);
			msb.SetValue (Schema.GetName ());
			msb.EndElement ();

			if (Options != null) {
				msb.BeginElement ("filter", 3);
				WriteExpression (msb, Options);
				msb.EndElement ();
			}

			// Ascending keys are written as 1 and all others as -1, so ORDER BY a DESC, b gives a
			// sort of a: -1, b: 1.
			if (sortKeys != null && sortKeys.Count () > 0) {
				msb.BeginElement ("sort", 3);
				foreach (FilterNode key in sortKeys) {
					msb.BeginElement (key.GetColumnName (), 16);
					if (key.GetSortDirection () == SortDirection.Ascending)
						msb.SetValue ("1");
					else
						msb.SetValue ("-1");
					msb.EndElement ();
				}
				msb.EndElement ();
			}

			msb.BeginElement ("projection", 3);
			FilterWriter.WriteProjection (msb, BuildFieldList (Fields));
			msb.EndElement ();

			// Skip and limit are written only when positive, so a zero offset or limit leaves them
			// out of the command.
			if (LastIndex > 0) {
				msb.BeginElement ("skip", 16);
				msb.SetValue (LastIndex + "");
				msb.EndElement ();
			}

			if (Depth > 0) {
				msb.BeginElement ("limit", 16);
				msb.SetValue (Depth + "");
				msb.EndElement ();
			}

			msb.EndDocument ();

			byte[] bytes = msb.ToBytes ();
			return bytes;
		}

		private void setSortKeys (Collection<FilterNode> keys)
		{
			sortKeys = keys;
		}

	}
	
}
