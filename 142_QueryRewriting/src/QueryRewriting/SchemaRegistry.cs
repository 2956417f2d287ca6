/*
 * Shared store that SchemaFileReader and its include handlers fill while loading a schema, and
 * that SchemaBuilder reads. It holds metadata (standard, release, agency), three hashtables keyed
 * by name for segments, groups and code lists, and the ordered list of top-level nodes. Every
 * register and find goes through ArrayHelper.Put and ArrayHelper.Get on the matching table, and
 * the find methods cast the stored object back to its type.
 */
namespace QueryRewriting
{
	internal sealed class SchemaRegistry : KeyBase
	{
		public const int StandardX12 = 0;
		public const int StandardEdifact = 1;

		public int GetVersion()
		{
			int result = this.version;
			return result;
		}

		public void SetVersion(int value)
		{
			this.version = value;
		}

		public string GetRelease()
		{
			string result = this.release;
			return result;
		}

		public void SetRelease(string value)
		{
			this.release = value;
		}

		public string GetAgency()
		{
			string result = this.agency;
			return result;
		}

		public void SetAgency(string value)
		{
			this.agency = value;
		}

		public void RegisterSegment(SchemaNode2 node)
		{
			// Segments are keyed by node name, which is also the name FindSegment is called with
			// for element refs.
			ArrayHelper.Put((System.Collections.IDictionary) this.segments, (object) node.GetNodeName(), (object) node);
		}

		public SchemaNode2 FindSegment(string name)
		{
			SchemaNode2 result = (SchemaNode2) ArrayHelper.Get((System.Collections.IDictionary) this.segments, (object) name);
			return result;
		}

		public void RegisterGroup(SchemaNode2 node)
		{
			// Groups are keyed by node name; SchemaBuilder looks segment layouts up here by ref
			// name.
			ArrayHelper.Put((System.Collections.IDictionary) this.groups, (object) node.GetNodeName(), (object) node);
		}

		public SchemaNode2 FindGroup(string name)
		{
			SchemaNode2 result = (SchemaNode2) ArrayHelper.Get((System.Collections.IDictionary) this.groups, (object) name);
			return result;
		}

		public void RegisterCodeList(string name, ObjectList codes)
		{
			ArrayHelper.Put((System.Collections.IDictionary) this.codeLists, (object) name, (object) codes);
		}

		public ObjectList FindCodeList(string name)
		{
			ObjectList result = (ObjectList) ArrayHelper.Get((System.Collections.IDictionary) this.codeLists, (object) name);
			return result;
		}

		public ObjectList GetTopLevelNodes()
		{
			ObjectList result = this.topLevelNodes;
			return result;
		}

		public void AddTopLevelNode(SchemaNode2 node)
		{
			this.topLevelNodes.Add((object) node);
		}

		private System.Collections.Hashtable segments = new System.Collections.Hashtable();

		private System.Collections.Hashtable groups = new System.Collections.Hashtable();

		private System.Collections.Hashtable codeLists = new System.Collections.Hashtable();

		private string release;

		private string agency;

		/// <summary>
		/// version starts at 0, which equals StandardX12 until SetVersion is called.
		/// </summary>
		private int version;

		/// <summary>
		/// Top-level nodes keep the order in which the reader finished them, and the builder emits
		/// them in that order.
		/// </summary>
		private ObjectList topLevelNodes = new ObjectList();

		public SchemaRegistry() : base()
		{
		}
	}
}
