/*
 * Implements a set command. The constructor reads the element's item, attr, value, ns and copyfrom
 * attributes into LfN expressions. V later evaluates them against the LOW context to write one
 * attribute, apply a namespace and copy another item into the target. With no value attribute, the
 * value is the text written by running the element's child scripts. Hl resets the context and
 * records the node's cbd before delegating to V, which LCs also calls directly with setters it
 * builds from strings.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal class LCB : Lxs
	{
		private LfN attrName;

		private LfN copyFrom;

		private LfN itemName;

		private LfN nsName;

		/// <summary>
		/// Element node, and the node given to every LfN. The string constructor never assigns it,
		/// so it stays null there and nC then returns an empty string when no value was given.
		/// </summary>
		protected internal Lkm u;

		/// <summary>
		/// Value expression. It is null when no value attribute exists, which makes nC fall back to
		/// the output of the child scripts.
		/// </summary>
		protected internal LfN c;

		public LCB(Lkm node)
		{
			u = node;
			string item = null;
			string attr = null;
			string value = null;
			string ns = null;
			string copyfrom = null;
			// Attribute names are matched exactly and case-sensitively. Any name outside the five
			// known ones aborts construction with an LVE.
			LGU enumerator = u.cbb.b();
			while (enumerator.He())
			{
				Lkk attribute = (Lkk)enumerator.HX();
				string name = attribute.O();
				string text = attribute.g();
				if (name.Equals("item"))
				{
					item = text;
				}
				else
				{
					if (name.Equals("attr"))
					{
						attr = text;
					}
					else
					{
						if (name.Equals("value"))
						{
							value = text;
						}
						else
						{
							if (name.Equals("ns"))
							{
								ns = text;
							}
							else
							{
								if (name.Equals("copyfrom"))
								{
									copyfrom = text;
								}
								else
								{
									throw new LVE(Hy(), "Unknown attribute \"" + name + "\".", u);
								}
							}
						}
					}
				}
			}
			Init(item, attr, value, ns, copyfrom);
		}

		/// <summary>
		/// Lets callers such as LCs build a setter without an element. Null arguments mean the
		/// attribute was not given.
		/// </summary>
		public LCB(string item, string attr, string value, string ns, string copyfrom)
		{
			Init(item, attr, value, ns, copyfrom);
		}

		/// <summary>
		/// Only non-null strings become expressions. At least one of attr or item is required, and
		/// copyfrom may not be combined with attr. For example, item="a" with copyfrom="b" passes,
		/// while attr="x" with copyfrom="b" throws.
		/// </summary>
		private void Init(string item, string attr, string value, string ns, string copyfrom)
		{
			if (item != null)
			{
				itemName = new LfN(item, u);
			}
			if (attr != null)
			{
				attrName = new LfN(attr, u);
			}
			if (value != null)
			{
				c = new LfN(value, u);
			}
			if (ns != null)
			{
				nsName = new LfN(ns, u);
			}
			if (copyfrom != null)
			{
				copyFrom = new LfN(copyfrom, u);
			}
			if (attrName == null && itemName == null)
			{
				throw new LVE(Hy(), "The 'attr' or the 'item' parameter  must be specified.", u);
			}
			if (copyFrom != null && attrName != null)
			{
				throw new LVE(Hy(), "You cannot copy an item into an attribute.", u);
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(u.cbd);
			LCB.V(this, context);
		}

		/// <summary>
		/// The target is the named item from context.M, or context.Z when no item is given. The
		/// attribute write, namespace and copy steps run in that order, each only when its
		/// expression exists.
		/// </summary>
		public static void V(LCB setter, LOW context)
		{
			LVs target = null;
			if (setter.itemName != null)
			{
				target = context.M(setter.itemName.d(context));
			}
			else
			{
				target = context.Z();
			}
			string attr = null;
			if (setter.attrName != null)
			{
				attr = setter.attrName.d(context);
			}
			if (attr != null)
			{
				// The value is computed before the dot check below, so child scripts have already
				// run when that check throws.
				string value = setter.nC(context);
				int dot = attr.IndexOf('.');
				if (setter.itemName != null && dot != -1)
				{
					throw new LVE(setter.Hy(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + setter.itemName.d(context) + " and attr parameter specified is " + attr + ".", setter.u);
				}
				// A dotted attr names its own item. For example, "out.name" sets attribute "name"
				// on context.M("out") instead of the default target.
				if (dot != -1)
				{
					LVs other = context.M(LNG.M(attr, 0, dot));
					other.vS(LNG.F(attr, dot + 1), value);
				}
				else
				{
					target.vS(attr, value);
				}
			}
			if (setter.nsName != null)
			{
				LDG ns = new LDG(setter.nsName.d(context));
				if (ns != null)
				{
					// The parsed namespace's r and U members go to the target through vB.
					target.vB(ns.r, ns.U);
				}
				else
				{
					throw new LVE(setter.Hy(), "Invalid namespace: " + setter.nsName.d(context), setter.u);
				}
			}
			if (setter.copyFrom != null)
			{
				// The source is looked up with context.N. A null result is reported as a missing
				// item instead of being passed to vq.
				LVs source = context.N(setter.copyFrom.d(context));
				if (source == null)
				{
					throw new LVE(setter.Hy(), "The item " + setter.copyFrom.d(context) + " does not exist.", setter.u);
				}
				target.vq(source, true);
			}
		}

		protected internal virtual string Hy()
		{
			string name = "rsb:set";
			return name;
		}

		/// <summary>
		/// Runs the children with a fresh LNY installed as the context writer and returns the LkD.L
		/// form of what they wrote. The finally block restores the previous writer even when a
		/// child throws.
		/// </summary>
		protected internal virtual string nC(LOW context)
		{
			string value = "";
			if (c == null && u != null)
			{
				LxZ previousWriter = null;
				try
				{
					LNY writer = new LNY();
					previousWriter = context.lW();
					context.VN(writer);
					LGY children = u.Y();
					LGU enumerator = children.b();
					while (enumerator.He())
					{
						Lkm child = (Lkm)enumerator.HX();
						Lxs script = (Lxs)child.u;
						if (script != null)
						{
							script.Hl(context);
						}
					}
					value = LkD.L(writer.t());
				}
				finally
				{
					context.VN(previousWriter);
				}
			}
			else
			{
				if (c != null)
				{
					value = c.d(context);
				}
			}
			string result = value;
			return result;
		}
	}
}
