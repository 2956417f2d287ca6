/*
 * Stores an item's attributes as a map from name to slot index (indexes) plus a list of slot
 * contents (values), where a slot holds a single string, a list of strings, or null. Lookups go
 * through O and FindIndex, which try the exact name, then each prefix joined with ":", then, for
 * case-insensitive items, the name passed through FRM.p. The writers x, p and N give a new name
 * the slot number equal to the current name count, then store through L, which ignores indices
 * outside 0..4096. N records slots first filled with null in v and cta, so that a later value can
 * reuse them. D merges another item, taking its state over whole when this item has no names.
 */
using System;

namespace ruo200u
{
	/// <summary>
	/// A data item is returned by a request on the broker.
	/// </summary>
	internal sealed class Fnu
	{
		/// <summary>
		/// Holds a map of (String, Integer). Integers represent indexes into the List values.
		/// </summary>
		private FCS indexes;

		/// <summary>
		/// Holds the actual data fields.
		/// </summary>
		private FCY values;

		private FCY prefixes;

		/// <summary>
		/// Indicates if and item is case sensitive or not.
		/// </summary>
		private bool caseSensitive;

		/// <summary>
		/// Create a copy of item.
		/// </summary>
		public static Fnu M(Fnu source)
		{
            // The new item is given the source's own index map, value list and prefix list, so a
            // change made through either item shows in both.
            Fnu copy = new Fnu(source.M(), source.indexes, source.values, source.Y());

			return copy;
		}

		/// <summary>
		/// Unlike M, this builds a new index map and a new value list holding the same slot
		/// numbers, and the copy starts with its own empty prefix list.
		/// </summary>
		public static Fnu L(Fnu source)
		{
			if (source == null)
			{
				return null;
			}

			Fnu copy = new Fnu(source.M());

			FCS copyIndexes = copy.W();
			FCb keys = FRM.lh(source.indexes);

			while (keys.Xh())
			{
				String key = (String) keys.XI();

				int index = (int) source.indexes.L(key);
				copyIndexes.M(key, index);
			}

			FCY copyValues = copy.G();

			// The list is sized from the source's count first, so that positions 0..n-1 can be
			// filled in order by the loop.
			copyValues.x(source.values.M());

			for (int index = 0; index < source.values.M(); index++)
			{
				copyValues.b(source.values.F(index), index);
			}

			return copy;
		}

		public void D(Fnu other)
		{
			if (other == null)
			{
				return;
			}

			// If the other item has no names, there is nothing to merge.
			if (other.indexes == null || other.indexes.G() == 0)
			{
				return;
			}

			// When this item has no names, the other's map, values and prefixes are taken over as
			// they are, keeping the other's slot numbers.
			if (indexes == null || indexes.G() == 0)
			{
				if (indexes == null)
				{
					indexes = new FCS();
				}
				else
				{
					indexes.Clear();
				}

				FCb keys = FRM.lh(other.indexes);

				while (keys.Xh())
				{
					// Note: that a clone of the Strings is not made (not changeable
					// at runtime).
					Object key = keys.XI();
					Object index = other.indexes.L(key);

					indexes.M(key, index);
				}
				
				if (other.values != null)
				{
					if (values == null)
					{
						values = new FCY();
					}
					else
					{
						values.Clear();
					}

					foreach (Object value in other.values)
					{
						values.Add(value);
					}
				}

				if (other.prefixes != null)
				{
					if (prefixes == null)
					{
						prefixes = new FCY();
					}
					else
					{
						prefixes.Clear();
					}

					foreach (Object prefix in other.prefixes)
					{
						prefixes.Add(prefix);
					}
				}
			}
			else
			{
				// Otherwise each name is re-added through x, so it gets this item's slot number.
				// size is the larger of the other's name count and value count; for example, 3
				// names and 5 values give size 5.
				int size = other.indexes.G();

				if (other.values != null && other.values.M() > size)
				{
					size = other.values.M();
				}

				FCY overflow = null;

				// names inverts the other's map so that names are re-added in slot order. A name
				// whose slot is at or beyond size goes to overflow and is added with a null value
				// after the rest.
				String[] names = new String[size];
				FCb keys = FRM.lh(other.indexes);

				while (keys.Xh())
				{
					String key = (String) keys.XI();

					if (key == null)
					{
						continue;
					}

					Int32 index = (int) other.indexes.L(key);

					if (index < size)
					{
						names[index] = key;
					}
					else
					{
						if (overflow == null)
						{
							overflow = new FCY();
						}

						overflow.Add(key);
					}
				}

				// count bounds the reads from the other's values; a name whose slot lies past the
				// end is added with null.
				for (int count = (other.values == null) ? 0 : other.values.M(), index = 0; index < size; index++)
				{
					String key = names[index];

					if (key == null)
					{
						continue;
					}

					x(key, (index < count) ? other.values.F(index) : null);
				}

				if (overflow != null)
				{
					for (int index = 0; index < overflow.M(); index++)
					{
						x((String) overflow.Y(index), (Object)null);
					}
				}
			}
		}

		/// <summary>
		/// v lists slot indices that N left holding null, and cta is true while v has entries; N
		/// uses them to place a later value behind a null placeholder.
		/// </summary>
		internal FCE<int> v = null;
		internal bool cta = false;

		public Fnu()
		{
			caseSensitive = false;

			prefixes = new FCY();
			indexes = new FCS();
			values = new FCY();
		}

		public Fnu(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;

			prefixes = new FCY();
			indexes = new FCS();
			values = new FCY();
		}

		public Fnu(bool caseSensitive, FCS indexes, FCY values, FCY prefixes)
		{
			this.caseSensitive = caseSensitive;

			this.prefixes = prefixes;
			this.indexes = indexes;
			this.values = values;
		}

		public bool M()
		{
			return caseSensitive;
		}

		/// <summary>
		/// This method can be used to change the case sensitivity for this item.
		/// Note: the item must be empty for this; an exception is thrown if the
		/// item is not yet empty (has already some fields added).
		/// </summary>
		public void F(bool value)
		{
			// Turning case sensitivity on is always allowed; turning it off needs an item with no
			// names.
			if (value == true || (indexes.G() == 0))
			{
				caseSensitive = value;
			}
			else
			{
				throw new Ev("RSBItem",
						"An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}
		}

		public FCS W()
		{
			return indexes;
		}

		public void O(FCS value)
		{
			indexes = value;
		}

		/// <summary>
		/// Only the exact key is looked up here, with no prefix or long-name retry; an absent name
		/// gives -1.
		/// </summary>
		public int N(String name)
		{
			if (indexes.ContainsKey(name))
			{
				return (int) indexes.L(name);
			}

			return -1;
		}

		public FCY G()
		{
			return values;
		}

		public void M(String value, int index)
		{
			// Out-of-range indices throw here and in T, whereas L silently ignores them.
			if (index < 0 || index > 4096)
			{
				throw new Ev("rsb:item", "Invalid index " + index);
			}

			L(value, index);
		}

		public void T(String value, int index, int position)
		{
			if (index < 0 || index > 4096)
			{
				throw new Ev("rsb:item", "Invalid index " + index);
			}

			// A string slot with position 0 is replaced. Otherwise the string becomes the first
			// element, and nulls pad the list up to position entries before value is added. For
			// example, "a" at position 3 gives ["a", null, null, value]. A null slot reaches the
			// exception.
			Object current = values.Y(index);

			if (current is String)
			{
				if (position == 0)
				{
					L(value, index);
				}
				else
				{
					FCY list = new FCY();

					list.Add((String)current);

					while (list.M() < position)
					{
						list.Add(null);
					}

					list.Add(value);

					L(list, index);
				}
			}
			else if (current is FCY)
			{
				FCY list = (FCY)current;

				while (list.M() < position)
				{
					list.Add(null);
				}

				list.Add(value);

				L(list, index);
			}
			else
			{
				throw new Ev("rsb:item", "Unknown data type at index: " + index);
			}
		}

		/// <summary>
		/// The length check makes sure the list reaches index + 1 entries before value is written
		/// at index.
		/// </summary>
		public void L(Object value, int index)
		{
			if (index < 0 || index > 4096)
			{
				return;
			}

			if (values.M() < (index + 1))
			{
				values.x(index + 1);
			}

			values.b(value, index);
		}

		public Object x(String name)
		{
			int index = Y(name);

			return a(index);
		}

		public Object a(int index)
		{
			if (index < 0 || (index + 1) > values.M())
			{
				return null;
			}

			return values.Y(index);
		}

		/// <summary>
		/// A string slot answers only position 0, and a list slot answers any position below its
		/// count; everything else yields null.
		/// </summary>
		public String D(int index, int position)
		{
			String result = null;

			if (index < 0 || (index + 1) > values.M())
			{
				return null;
			}

			Object current = values.Y(index);

			if (current is String && position == 0)
			{
				result = (String)current;
			}
			else if (current is FCY)
			{
				if (((FCY)current).M() > position)
				{
					result = (String)((FCY)current).Y(position);
				}
			}

			return result;
		}

		/// <summary>
		/// A single string is wrapped in a new one-element list, while a list slot is returned as
		/// the stored list itself, so changing it changes the item. An unknown name or a null slot
		/// gives null.
		/// </summary>
		public FCY b(String name)
		{
			FCY list = null;
			Object current = x(name);

			if (current is String)
			{
				list = new FCY();
				list.Add(current);
			}
			else if (current is FCY)
			{
				list = (FCY)current;
			}

			return list;
		}

		/// <summary>
		/// For a list with more than one entry, a negative position throws; otherwise a negative
		/// position means 0. A non-list value is returned only for positions up to 0. For example,
		/// ["x","y"] with position 5 gives null.
		/// </summary>
		public Object F(String name, int position)
		{
			Object current = x(name);

			if (current is FCY)
			{
				FCY list = (FCY)current;

				if (list.M() > 1 && !(position >= 0))
				{
					throw new Ev("rsb:item", "More than one value is available for the "
							+ "attribute '" + name + "'. Please be explicit by using a name of the form "
							+ "attrname#1.");
				}
				else
				{
					if (!(position >= 0))
					{
						position = 0;
					}

					current = position < list.M() ? list.Y(position) : null;
				}
			}
			else if (position > 0)
			{
				current = null;
			}

			return current;
		}

		public void e(FCY value)
		{
			values = value;
		}

		public FCY Y()
		{
			return prefixes;
		}

		public void c(FCY value)
		{
			prefixes = value;
		}

		/// <summary>
		/// Creates the output header for this item.
		/// </summary>
		public void i(FRt spec, FCS names, bool option)
		{
			// Adds to names each key whose prefix and short name match spec, skipping every key
			// when spec.U is set.
			FCb keys = FRM.lh(indexes);

			while (keys.Xh())
			{
				// Look for specific attributes only
				int separator = 0;
				bool prefixMatch = false;
				bool nameMatch = false;
				String key = (String) keys.XI();
				String prefix = "";
				String shortName = "";

				// for output specs like development:Username
				separator = key.IndexOf(':');

				// A ':' that comes after an '@' is not a prefix separator. For example, "dev:User"
				// splits into "dev" and "User", while "a@b:c" is used whole as the short name.
				if (separator != -1)
				{
					int at = key.IndexOf('@');

					if (at >= 0 && separator > at)
					{
						separator = -1;
					}
				}

				if (separator != -1)
				{
					prefix = FCQ.S(key, 0, separator);
					shortName = FCQ.v(key, separator + 1);
				}
				else
				{
					shortName = key;
				}

				if (spec.y != null)
				{
					if (Xt.T(prefix, spec.y))
					{
						prefixMatch = true;
					}
				}
				else
				{
					// Without spec.y, only unprefixed keys match, unless FvF.q(Qf.Qg) holds and
					// spec.P is "*", in which case any prefix matches.
					if (prefix.Equals(""))
					{
						prefixMatch = true;
					}

					if (FvF.q(Qf.Qg) && spec.P.Equals("*"))
					{
						prefixMatch = true;
					}
				}

				if (spec.P != null)
				{
					// With spec.s set, the short name is tested with Xt.T; otherwise it must equal
					// spec.P exactly.
					if (spec.s)
					{
						if (Xt.T(shortName, spec.P))
						{
							nameMatch = true;
						}
					}
					else if (spec.P.Equals(shortName))
					{
						nameMatch = true;
					}
				}

				if (prefixMatch && nameMatch)
				{
					if (!spec.U)
					{
						names.M(key, "");
					}
				}
			}
		}

		public int Y(String name)
		{
			return O(name, false);
		}

		public int O(String name, bool exactOnly)
		{
			int result = -1;

			// An item with no names, or a null or empty name, gives -1 without searching.
			if (indexes.G() == 0 || name == null || name.Length == 0)
			{
				return result;
			}

			int found = FindIndex(name);

			if (found != -1) // found
			{
				result = found;
			}
			else if (caseSensitive == false && !exactOnly) // check long name, case insensitive
			{
				// The long-name retry runs only for case-insensitive items when exactOnly is
				// false, and only when FRM.p actually changes the name.
				String longName = FRM.p(name);

				if (!name.Equals(longName))
				{
					result = FindIndex(longName);
				}
			}

			return result;
		}

		/// <summary>
		/// This methods expects a long name, it does not add full path etc.
		/// </summary>
		private int FindIndex(String name)
		{
			// The exact key is tried first. Only a name without ':' is then tried with each prefix
			// in list order, and the first hit wins.
			Object found = indexes.L(name);
			
			if (found == null) // maybe there is a shortname
			{
				// was not found ... let us see if a qualified short name was given ..
				if (name.IndexOf(':') == -1 && prefixes != null)
				{
					for (int index = 0; index < prefixes.M(); index++)
					{
						String prefix = (String) prefixes.F(index);

						found = indexes.L(prefix + ":" + name);

						if (found != null)
						{
							break;
						}
					}
				}
			}

			if (found == null)
			{
				return -1;
			}
			else
			{
				return (int) found;
			}
		}

		/// <summary>
		/// flag is not used, and the result is always true.
		/// </summary>
		public bool F(String name, String value, int position, bool flag)
		{
			p(name, value, position);

			return true;
		}

		public void N(String name, String value)
		{
			if (v == null)
			{
				v = new FCE<int>();
			}

			if (caseSensitive == false)
			{
				// drop any namespaces attached to the item
				name = FRM.p(name);
			}

			// For case-insensitive items the name has already been converted by FRM.p, so the
			// lookup is exact only and does not convert it a second time.
			int index = O(name, (caseSensitive == false));

			if (index == -1) // item does not yet exist
			{
				// A new name takes the next slot number, equal to the current name count; this
				// assumes slot numbers are 0..count-1 with no gaps.
				index = indexes.G();
				indexes.M(name, index);

				L(value, index);

				if (value == null)
				{
					v.Add(index);
					cta = true;
				}
			}
			else
			{
				Object current = null;

				if (values.M() > index)
				{
					current = values.Y(index);
				}

				if (current == null)
				{
					// Getting called with null is a problem ... it loses a slot ...
					int slot = (cta == true) ? v.IndexOf(index) : -1; // see if we can backoff later to use this one

					// A null slot that is listed in v becomes [null, value] and is removed from v,
					// and cta clears once v is empty. For example, N("a", null) then N("a", "x")
					// leaves ["a"'s slot] as [null, "x"].
					if (slot >= 0)
					{
						FCY list = new FCY();

						list.Add(null);
						list.Add(value);

						L(list, index);

						v.K(slot);

						if (v.M() == 0)
						{
							cta = false;
						}
					}
					else
					{
						L(value, index);

						if (value == null)
						{
							v.Add(index);
							cta = true;
						}
					}
				}
				else if (current is String)
				{
					// A string slot turns into the list [old, new]; a list slot gets the value
					// appended in place.
					FCY list = new FCY();

					list.Add(current);
					list.Add(value);

					L(list, index);
				}
				else if (current is FCY)
				{
					((FCY)current).Add(value);
				}
			}
		}

		public void p(String name, String value, int position)
		{
			// With position -1, x stores value as the slot's whole content.
			if (position == -1) // simply append at the end 
			{
				x(name, value);
			}
			else
			{
				Object current = null;
				int index = Y(name);

				if (index == -1 && position == 0)
				{
					x(name, value);
				}
				else
				{
					if (index != -1 && values.M() > index)
					{
						current = values.Y(index);
					}
				}

				// A non-list slot (a string or null) becomes [current, nulls…, value], so value
				// ends up at index position; for example, "a" at position 2 gives ["a", null,
				// value]. An existing list is padded with nulls until its count exceeds position,
				// then u is called with position and value.
				if (current is FCY || position > 0)
				{
					FCY list = null;

					if (!(current is FCY))
					{
						list = new FCY();
						list.Add(current);

						while (list.M() < position)
						{
							list.Add(null);
						}

						list.Add(value);

						x(name, list);
					}
					else
					{
						list = (FCY)current;

						for (int count = list.M(); count <= position; count++)
						{
							list.Add(null);
						}

						list.u(position, value);
					}
				}
				else
				{
					x(name, value);
				}
			}
		}

		/// <summary>
		/// Case-insensitive names are reduced with FRM.p, an unknown name gets slot number equal to
		/// the name count, and value overwrites the slot.
		/// </summary>
		public void x(String name, Object value)
		{
			if (caseSensitive == false) // ignore the path and use only the long name
			{
				name = FRM.p(name);
			}

			int index = Y(name);

			if (index == -1) // does not exist
			{
				index = indexes.G();
				indexes.M(name, index);
			}

			L(value, index);
		}

		/// <summary>
		/// A null argument empties values but keeps the name map and slot numbers; otherwise each
		/// listed name keeps its mapping and only its existing slot is set to null.
		/// </summary>
		public void LL(FCY names)
		{
			if (names == null)
			{
				values = new FCY();
			}
			else
			{
				for (int position = 0; position < names.M(); position++)
				{
					String name = (caseSensitive == false) ? FRM.p((String)names.F(position)) : (String)names.F(position);
					int index = O(name, (caseSensitive == false));

					if (index != -1)
					{
						if (values.M() > index)
						{
							values.b(null, index);
						}
					}
				}
			}
		}

		/// <summary>
		/// Internal method; do not use.
		/// </summary>
		public override String ToString()
		{
			FdK builder = new FdK();

			// Writes one line per slot in the form [index]=value.
			for (int index = 0; index < values.M(); index++)
			{
				String value = (String)values.F(index);
				builder.lg("[").lg(index).lg("]").lg("=");
				builder.lg(value);
				builder.lg("\r\n");
			}

			return builder.ToString();
		}
	}
}
