/*
 * Keeps a name, a list of raw tag strings with a lazily rebuilt list of resolved tags, and a list
 * of child groups that can be looked up by their S() value.
 */
namespace QueryRewriting
{
	/// <summary>
	/// <code>SchemaGroup</code> represents a message type in EDIFACT
	/// message specification.
	/// </summary>
	internal sealed class SchemaGroup : Asn1Base
	{
		/// <exclude />
		private string context;

		/// <exclude />
		private ObjectList2 segments = new ObjectList2();

		/// <exclude />
		private ObjectList2 resolvedTags = null;
		
		/// <exclude />
		private ObjectList2 elementGroups = new ObjectList2();

		/// <exclude />
		public SchemaGroup(string ctx)
		{
			this.context = ctx;
		}
		
		/// <exclude />
		public string GetName()
		{
			return context;
		}
		
		/// <exclude />
		public void AddTag(string seg)
		{
			segments.Add(seg);
			// Drops the cache so the next GetResolvedTags call rebuilds it with the new tag
			// included.
			resolvedTags = null;
		}

		/// <exclude />
		public ObjectList2 GetResolvedTags()
		{
			// Built once and then reused until AddTag clears it; callers receive the cached list
			// itself.
			if (resolvedTags == null)
			{
				resolvedTags = new ObjectList2();

				int count = segments.Count;
				for (int i = 0; i < count; i ++)
				{
					string entry = (string) segments[i];
					// Entries for which ListHelper.l holds are handed to ListHelper.S together
					// with the list being filled; any other entry is copied in unchanged, in
					// order.
					if (ListHelper.l(entry))
					{
						ListHelper.S(entry, resolvedTags);
					}
					else
					{
						resolvedTags.Add(entry);
					}
				}
			}

			return resolvedTags;
		}

		/// <exclude />
		public void AddChild(GroupItem elemGroup)
		{
			if (elemGroup != null)
			{
				elemGroup.U(this);
				elementGroups.Add(elemGroup);
			}
		}
		
		/// <exclude />
		public ObjectList2 GetChildren()
		{
			return elementGroups;
		}		
		
		/// <exclude />
		public GroupItem FindChildById(int seq)
		{
			// Linear scan that returns the first child whose S() equals seq, or null when none
			// does.
			for (int i = 0; i < elementGroups.Count; i ++)
			{
				GroupItem eg = (GroupItem) elementGroups[i];
				if (eg.S() == seq)
				{
					return eg;
				}
			}

			return null;			
		}
	}
}
