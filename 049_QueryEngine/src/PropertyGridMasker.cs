/*
 * Passes every attribute of the entries a PropertyGrid currently holds through an
 * AttributeTransformer, replacing them in place. Apply reads the grid's non-public entry
 * collection by reflection. ApplyToEntries visits each entry and then recurses into that entry's
 * child collection, and ApplyToEntry swaps the entry's attributes one by one. It acts only on
 * whatever entries the grid holds when Apply is called.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
namespace QueryEngine
{
	internal sealed class PropertyGridMasker
	{
		private PropertyGrid grid;
		private AttributeTransformer transformer;

		public PropertyGridMasker(PropertyGrid grid, AttributeTransformer transformer)
		{
			this.grid = grid;
			this.transformer = transformer;
		}

		public void Apply()
		{
			// Any exception raised while reflecting or transforming is caught and dropped, so
			// Apply does not pass it on. A failure partway leaves entries visited earlier already
			// changed.
			try
			{
				BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
				FieldInfo field = typeof(PropertyGrid).GetField("currentPropEntries", bindingFlags);
				// If the grid type has no field by that name, or it holds no collection, the walk
				// is skipped without error.
				if (!(field == null))
				{
					ICollection value = field.GetValue(this.grid) as ICollection;
					if (!(value == null))
					{
						this.ApplyToEntries(value);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void ApplyToEntries(ICollection entries)
		{
			IEnumerator enumerator = entries.GetEnumerator();
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				this.ApplyToEntry(current);
				BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
				// Children are looked up after their parent is transformed, so nested entries get
				// the same treatment, depth first.
				PropertyInfo property = current.GetType().GetProperty("ChildCollection", bindingFlags);
				if (!(property == null))
				{
					MethodInfo getMethod = property.GetGetMethod(true);
					if (!(getMethod == null))
					{
						ICollection enumerable = getMethod.Invoke(current, null) as ICollection;
						if (!(enumerable == null))
						{
							this.ApplyToEntries(enumerable);
						}
					}
				}
			}
		}

		private void ApplyToEntry(object entry)
		{
			bool flag = entry == null;
			if (!flag)
			{
				BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
				PropertyInfo property = entry.GetType().GetProperty("Attributes", bindingFlags);
				flag = !(property == null);
				if (flag)
				{
					MethodInfo getMethod = property.GetGetMethod(true);
					flag = !(getMethod == null);
					if (flag)
					{
						AttributeCollection value = getMethod.Invoke(entry, null) as AttributeCollection;
						flag = !(value == null);
						if (flag)
						{
							BindingFlags bindingFlags2 = BindingFlags.NonPublic | BindingFlags.Instance;
							// Reads the collection's backing attribute array so its elements can
							// be overwritten in place, since AttributeCollection has no public way
							// to replace items.
							FieldInfo field = typeof(AttributeCollection).GetField("_attributes", bindingFlags2);
							flag = !(field == null);
							if (flag)
							{
								Attribute[] array = field.GetValue(value) as Attribute[];
								flag = !(array == null);
								if (flag)
								{
									int num = 0;
									int num2 = array.Length - 1;
									for (int i = num; i <= num2; i++)
									{
										// A null transformer stops the loop before the first
										// replacement, leaving the array untouched.
										flag = this.transformer == null;
										if (flag)
										{
											break;
										}
										Attribute attribute = array[i];
										array[i] = this.transformer.Replace(attribute);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
