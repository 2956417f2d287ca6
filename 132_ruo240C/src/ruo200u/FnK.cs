using System;

namespace ruo200u
{
	internal sealed class FnK
	{
		/// <summary>
		/// Holds a map of (String, Array). Arrays are used as the item can contain
		/// multiple values for an attribute.
		/// </summary>
		private FCS attributes = new FCS();

		private FCY prefixes = null;

		/// <summary>
		/// The case sensitivity flag for this item.
		/// </summary>
		private bool caseSensitive = false;

		/// <summary>
		/// Create an item.
		/// </summary>
		public FnK(bool caseSensitive)
		{
			this.caseSensitive = caseSensitive;
		}

		/// <summary>
		/// Create a copy of item.
		/// </summary>
		public static FnK G(FnK source)
		{
			FnK copy;

			if (source == null)
			{
				return null;
			}
			else
			{
				copy = new FnK(source.H());
				FCb keys = FRM.lh(source.attributes);
				while (keys.Xh())
				{
					String key = (String) keys.XI();

					// Note: make a copy of the array for this key
					FCY arr = new FCY((FCY) source.attributes.L(key));
					copy.kl(key, arr);
				}

				return copy;
			}
		}

		/// <summary>
		/// Merge another item into this item.
		/// </summary>
		public void M(FnK other)
		{
			if (other == null)
			{
				return;
			}

			FCb keys = FRM.lh(other.attributes);
			while (keys.Xh())
			{
				String key = (String) keys.XI();
				FCY values = new FCY((FCY) other.attributes.L(key));

				if (other.H() == H()) // same sensitivity
				{
					kl(key, values);
				}
				else
				{
					for (int index = 0; index < values.M(); index++)
					{
						L(key + "#" + (index+1), (String) values.F(index), true);
					}
				}
			}
		}

		public bool H()
		{
			return caseSensitive;
		}

		/// <summary>
		/// This method can be used to change the case sensitivity for this item.
		/// Note: the item must be empty for this; an exception is thrown if the
		/// item is not yet empty (has already some fields added).
		/// </summary>
		public void R(bool value)
		{
			if (value == true || (attributes.G() == 0))
			{
				caseSensitive = value;
			}
			else
			{
				throw new Ev("RSBItem",
						"An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}
		}

		public FCS b()
		{
			return attributes;
		}

		public void S(FCS value)
		{
			attributes = value;
		}

		public FCY R()
		{
			if (prefixes == null)
			{
				prefixes = new FCY();
			}

			return prefixes;
		}

		public void N(FCY value)
		{
			prefixes = value;
		}

		/// <summary>
		/// Creates the output header for this item.
		/// </summary>
		public void M(FRt spec, FCS names, bool option)
		{
			FCb keys = FRM.lh(attributes);
			while (keys.Xh())
			{
				// Look for specific attibutes only
				int separator = 0;
				bool prefixMatch = false;
				bool nameMatch = false;

				String key = (String) keys.XI();
				String prefix = "";
				String shortName = "";

				// for output specs like development:Username
				separator = key.IndexOf(':');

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
					FCY arr = (FCY) attributes.L(key);

					if (spec.U && spec.d == -1)
					{
						for (int index = 0; index < arr.M(); index++)
						{
							// Note: ensure that only unique names contribute to number of fields
							names.M(key + "#" + (index+1), "");
						}
					}
					else
					{
						names.M(key, "");
					}
				}
			}
		}

		/// <summary>
		/// Internal method; do not use.
		/// </summary>
		public FCY v(String name)
		{
			FCY values = (FCY)attributes.L(name);

			if (values == null && prefixes != null) // could be short name for an ordered item
			{
				if (name.IndexOf(':') == -1)
				{
					for (int index = 0; index < prefixes.M(); index++)
					{
						String prefix = (String)prefixes.F(index);
						values = (FCY)attributes.L(prefix + ":" + name);

						if (values != null)
						{
							break;
						}
					}
				}
			}

			return values;
		}

		public Object T(String name, int index)
		{
			FCY arr = v(name);

			if (arr == null)
			{
				return null;
			}

			if ((arr.M() > 1) && !(index >= 0))
			{
				throw new Ev("rsb:item", "More than one value is available for the " +
						"attribute '" + name + "'. Please be explicit by using a name of the form " +
						"attrname#1.");
			}
			else
			{
				if (!(index >= 0))
				{
					index = 0;
				}

				return index < arr.M() ? arr.Y(index) : null;
			}
		}

		public bool L(String name, String value, bool quiet)
		{
			FRt spec = FRM.W(name, this.H());

			if (spec == null)
			{
				if (quiet)
				{
					return false;
				}
				else
				{
					throw new Ev("rsb:item", "Invalid attribute name: '" + name + "'.");
				}
			}
			else
			{
				if (spec.s)
				{
					if (quiet)
					{
						return false;
					}
					else
					{
						throw new Ev("rsb:item", "Attribute '" + name + "' is a meta" +
							" attribute used to find the number of values available. It cannot be" +
							" set.");
					}
				}

				name = spec.T;

				if (spec.U)
				{
					// Set the item and use the fixed max size of the array.
					FCY arr = (FCY)attributes.L(name);

					if (arr == null)
					{
						if (value != null)
						{
							arr = new FCY();
						}
						else
						{
							return false;
						}
					}

					if (value != null)
					{
						if (spec.d == -1)
						{
							arr.Add(value);
						}
						else
						{
							if (spec.d > 32768)
							{
								// 32768 is more than enough.
								if (!quiet)
								{
									throw new Ev("rsb:item", "An attribute cannot hold more than 32768 values.");
								}
								else
								{
									return false;
								}
							}

							for (int index = arr.M(); index < spec.d; index++)
							{
								arr.H("", arr.M());
							}

							arr.b(value, spec.d - 1);
						}

						attributes.M(name, arr);
					}
					else
					{
						if (arr.M() >= spec.d && spec.d > 0)
						{
							arr.O(spec.d-1);

							if (arr.M() == 0)
							{
								attributes.Remove(name);
							}
						}
					}
				}
				else
				{
					kl(name, value);
				}

				return true;
			}
		}

		public void kl(String name, String value)
		{
			if (value != null)
			{
				FCY values = new FCY();
				values.H(value, 0);
				attributes.M(name, values);
			}
			else
			{
				attributes.Remove(name);
			}
		}

		public void kl(String name, FCY values)
		{
			if (values != null)
			{
				attributes.M(name, (Object)values);
			}
			else
			{
				attributes.Remove(name);
			}
		}

		public void Y(String name, String value)
		{
			if (value == null)
			{
				return;
			}

			FRt spec = FRM.W(name, this.H());

			if (spec == null)
			{
				throw new Ev("rsb:item", "Invalid attribute name: '" + name + "'.");
			}

			if (spec.s || spec.U)
			{
				throw new Ev("rsb:item", "Attribute '" + name + "' is a meta" +
						" attribute used to find the number of values available. It cannot be" +
						" set.");
			}

			name = spec.T;

			// Set the item or create it and insert the new value
			FCY arr = (FCY)attributes.L(name);

			if (arr == null)
			{
				arr = new FCY();
			}

			arr.Add(value);

			attributes.M(name, (Object)arr);
		}

		// only for internal use!
		public void e(String name, String value)
		{
			if (value != null)
			{
				FCY values = (FCY)attributes.L(name);

				if (values == null)
				{
					values = new FCY();
				}

				values.Add(value);

				attributes.M(name, (Object)values);
			}
		}

		public void b(FCY names)
		{
			if (names == null)
			{
				attributes = new FCS();
			}
			else
			{
				for (int index = 0; index < names.M(); index++)
				{
					attributes.Remove(names.F(index));
				}
			}
		}

		/// <summary>
		/// Internal method; do not use.
		/// </summary>
		public override String ToString()
		{
			FdK builder = new FdK();
			FCb keys = FRM.lh(attributes);

			while (keys.Xh())
			{
				String key = (String)keys.XI();
				builder.lg(key).lg("=");

				FCY arr = v(key);

				for (int index = 0; index < arr.M(); index++)
				{
					String value = (String) arr.Y(index);

					builder.lg(value);

					if (index != arr.M() - 1)
					{
						builder.lg(", ");
					}
				}

				builder.lg(" \r\n");
			}

			return builder.ToString();
		}
	}
}
