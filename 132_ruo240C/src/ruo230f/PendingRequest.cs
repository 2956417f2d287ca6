/*
 * Records one pending request as a kind code plus that kind's arguments; each Set method
 * overwrites the kind and its own fields but leaves fields set by earlier calls. IsEmpty tells
 * whether any setter has run.
 */
namespace ruo230f
{
	internal sealed class PendingRequest
	{
		private erF owner;
		private object context;
		/// <summary>
		/// Kind code: 0 until a setter runs, then 1 columns, 2 objects, 3 info, 4 schema, 5 keys.
		/// </summary>
		private int requestKind;
		private string catalogName;
		private string schemaName;
		private string objectName;
		private int[] columnOrdinals;
		private int objectType;
		private int flags;
		private int infoType;
		private string infoValue;
		internal PendingRequest(erF source)
		{
			owner = source;
			// Read once through the Lpp view of source, so reassigning K later doesn't change
			// context.
			context = ((Lpp)source).K;
		}
		internal void SetColumns(string catalog, string schema, string name, int[] ordinals)
		{
			requestKind = 1;
			catalogName = catalog;
			schemaName = schema;
			objectName = name;
			columnOrdinals = ordinals;
		}
		internal void SetObjects(string catalog, string schema, string name, int type, int options)
		{
			requestKind = 2;
			catalogName = catalog;
			schemaName = schema;
			objectName = name;
			objectType = type;
			flags = options;
		}
		internal void SetInfo(int type, string value)
		{
			requestKind = 3;
			infoType = type;
			infoValue = value;
		}
		internal void SetSchema(string schema)
		{
			requestKind = 4;
			schemaName = schema;
		}
		internal void SetKeys(string catalog, string schema, string name)
		{
			requestKind = 5;
			catalogName = catalog;
			schemaName = schema;
			objectName = name;
		}
		internal bool IsEmpty()
		{
			// True only before any setter call, since every setter writes a nonzero kind.
			bool result = requestKind == 0;
			return result;
		}
	}
}
