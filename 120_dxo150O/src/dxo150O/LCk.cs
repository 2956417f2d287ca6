/*
 * Implements rsb:push: the constructor reads the item, title, description, meta and encoding
 * attributes, and Hl passes an item to context.VP with its title and description overridden for
 * the call. Without a description attribute, the child keywords run with their output captured;
 * the captured bytes are copied to the previous output and also become the description. A finally
 * block undoes the overrides and pops any pushed meta item, even if VP throws.
 */
#region Imports

using dx150O;
using dtt150O;
using System;
using System.IO;

#endregion

namespace dxo150O
{
internal sealed class LCk : Lxs

{
	private LfN encoding;
	private LfN description;
	private LfN itemName;
	private LVs item;
	private LfN metaItem;
	private Lkm node;
	private LfN title;

	public LCk(Lkm node)
	{
		this.node = node;
		int index;
		LGU attributes;
		Lkk attribute;
		string name;
		string value;

		for (index = 0, attributes = this.node.cbb.b(); attributes.He(); index++)
		{
			attribute = (Lkk)attributes.HX();
			name = attribute.O();
			value = attribute.g();

			if (LNG.b(name, "item"))
			{
				itemName = new LfN(value, this.node);
				continue;
			}

			if (LNG.b(name, "title"))
			{
				title = new LfN(value, this.node);
				continue;
			}

			// These three match by lowercase prefix, so description or encoding also match, unlike
			// item and title, which go through LNG.b.
			if (name.ToLower().StartsWith("desc"))
			{
				description = new LfN(value, this.node);
				continue;
			}

			if (name.ToLower().StartsWith("meta"))
			{
				metaItem = new LfN(value, this.node);
				continue;
			}

			if (name.ToLower().StartsWith("encod"))
			{
				encoding = new LfN(value, this.node);
				continue;
			}

			throw new LVE("rsb:push", "Unknown attribute " + name + ".", this.node);
		}
	}

	public void Hl(LOW context)
	{
		context.i();
		context.Va(node.cbd);

		bool wrapDescription = false;

		// Only the evdefen encoding, in any letter case, marks the item with _evdefen_description.
		if (encoding != null && encoding.d(context).ToLower().Equals("evdefen"))
		{
			wrapDescription = true;
		}

		string descriptionText = null;
		string titleText = null;
		LGY oldDescription = null;
		LGY oldTitle = null;
		LxZ previousOutput;
		LNY capture;
		LGY children;
		LGU childIterator;
		Lkm child;
		Lxs keyword;
		byte[] data;
		LVs meta;

		if (itemName != null)
		{
			item = context.F(itemName.d(context));

			if (item == null) throw new LVE("rsb:push", "No such item " + itemName.d(context), node);
		}
		else
		{
			item = context.Z();
		}

		if (title != null)
		{
			titleText = title.d(context);
		}

		if (description == null)
		{
			previousOutput = null;

			try
			{
				capture = new LNY();
				previousOutput = context.lW();
				context.VN(capture);
				children = node.Y();

				for(childIterator = children.b(); childIterator.He(); )
				{
					child = (Lkm)childIterator.HX();
					keyword = (Lxs)child.u;

					if (keyword != null)
					{
						keyword.Hl(context);
					}
				}

				data = capture.t();

				if (data.Length > 0)
				{
					if (previousOutput != null) previousOutput.HX(data);

					descriptionText = LkD.N(data);
				}
			}
			catch (IOException)
			{
				throw new LVE("rsb:push", "Unable to write to the template stream.", node);
			}
			finally
			{
				// The previous output is restored even on failure, and an empty capture counts as
				// no description, so the item keeps its own rss:description.
				context.VN(previousOutput);

				if (descriptionText != null && descriptionText.Equals("")) descriptionText = null;
			}
		}
		else
		{
			descriptionText = description.d(context);
		}

		if (descriptionText != null)
		{
			// The old values are saved so the finally block below can put them back after VP.
			oldDescription = item.vy("rss:description", false);
			item.vT("rss:description", descriptionText);
		}

		if (titleText != null)
		{
			oldTitle = item.vy("rss:title", false);
			item.vT("rss:title", titleText);
		}

		if (wrapDescription)
		{
			item.vT("_evdefen_description", "true");
		}

		meta = null;

		if (metaItem != null)
		{
			meta = context.F(metaItem.d(context));
		}

		if (meta != null)
		{
			context.Vc(meta);
		}

		try
		{
			context.VP(item);
		}
		finally
		{
			if (descriptionText != null) item.vT("rss:description", oldDescription);
			if (titleText != null) item.vT("rss:title", oldTitle);
			if (meta != null) context.lM();
		}
	}
}
}
