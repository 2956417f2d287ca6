/*
 * Collects names and lookup entries for one resolution step and builds a name path from them on
 * first request. Callers fill the state through the setters and Add methods. GetPath then combines
 * names taken from the source record set, the path of another context found by index, and the
 * primary and secondary lists, and finally strips the extra names. The built path is cached, so
 * names added after the first GetPath call do not change it. HasEntry works only on the entries
 * list and does not touch the path.
 */
using System;


namespace DataProvider
{
	internal sealed class ResolutionContext : BaseComponent
	{

		public int GetLevel()
		{
			int value = this.level;
			return value;
		}

		public void SetSource(SefRecordSet value)
		{
			this.source = value;
		}

		public void SetLevel(int value)
		{
			this.level = value;
		}

		public void SetIndex(int value)
		{
			this.index = value;
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		/// <summary>
		/// secondary picks the list: true goes to names GetPath always uses, false to names it uses
		/// only while enabled is false.
		/// </summary>
		public void AddName(string name, bool secondary)
		{
			if (secondary)
			{
				this.secondaryNames.Add(name);
			}
			else
			{
				this.primaryNames.Add(name);
			}
		}

		public void AddExtra(string name)
		{
			this.extraNames.Add(name);
		}

		public void AddEntry(SefLookupEntry entry)
		{
			this.entries.Add(entry);
		}

		/// <summary>
		/// The path is built once and the same list is returned afterwards; a null path field is
		/// the only sign that it is still unbuilt. A parent context is resolved through its own
		/// GetPath, so its cached path is reused.
		/// </summary>
		public ItemList GetPath()
		{
			ItemList obj;
			if (this.path == null)
			{
				this.path = new ItemList();
				if (this.enabled && this.source != null)
				{
					this.AppendNames(this.extraNames, this.source.GetIsDirectory(), false);
				}
				// An index of 0 or below means no parent context is looked up.
				if (this.index > 0 && this.source != null)
				{
					ResolutionContext context = this.source.GetContext(this.index);
					if (context != null)
					{
						this.AppendNames(this.path, context.GetPath(), false);
					}
				}
				if (!this.enabled)
				{
					this.AppendNames(this.path, this.primaryNames, true);
				}
				// Removal runs last, so extra names also drop out of names copied from the parent
				// context.
				this.AppendNames(this.path, this.secondaryNames, true);
				this.RemoveNames(this.path, this.extraNames);
			}
			obj = this.path;
			return obj;
		}

		/// <summary>
		/// Kind 0 entries match on code, position, start and length; every other kind matches on
		/// name, start and length. Returns true at the first match and false for an empty list or
		/// no match.
		/// </summary>
		public bool HasEntry(string code, string name, int position, int start, int length)
		{
			bool obj;
			if (this.entries.Count == 0)
			{
				obj = false;
			}
			else
			{
				for (int t = 0; t < this.entries.Count; t++)
				{
					SefLookupEntry entry = (SefLookupEntry) this.entries[t];
					if (entry.Kind == 0)
					{
						if (entry.Code.Equals(code) && entry.Index == position && entry.Start == start && entry.Length == length)
						{
							return true;
						}
					}
					else
					{
						if (entry.Name.Equals(name) && entry.Start == start && entry.Length == length)
						{
							return true;
						}
					}
				}
				obj = false;
			}
			return obj;
		}

		/// <summary>
		/// With expand true, each name that ValueRules.IsRange accepts is handed to
		/// ValueRules.ExpandRange, which adds to target in its place. Other names, and all names
		/// when expand is false, are appended as they are.
		/// </summary>
		private void AppendNames(ItemList target, ItemList names, bool expand)
		{
			if (expand)
			{
				for (int i = 0; i < names.Count; i++)
				{
					string text = (string) names[i];
					if (ValueRules.IsRange(text))
					{
						ValueRules.ExpandRange(text, target);
					}
					else
					{
						target.Add(text);
					}
				}
			}
			else
			{
				for (int i = 0; i < names.Count; i++)
				{
					string text = (string) names[i];
					target.Add(text);
				}
			}
		}

		/// <summary>
		/// Each name removes only its first equal occurrence, so target [A, B, A] with names [A]
		/// leaves [B, A].
		/// </summary>
		private void RemoveNames(ItemList target, ItemList names)
		{
			for (int index = 0; index < names.Count; index++)
			{
				string value = (string) names[index];
				for (int index2 = 0; index2 < target.Count; index2++)
				{
					if (value.Equals(target[index2]))
					{
						target.RemoveAt(index2);
						break;
					}
				}
			}
		}

		private SefRecordSet source = null;

		private int level = 0;

		private int index = 0;

		private bool enabled = false;

		private ItemList primaryNames = new ItemList();

		private ItemList secondaryNames = new ItemList();

		private ItemList extraNames = new ItemList();

		private ItemList entries = new ItemList();

		private ItemList path = null;
	}
}
