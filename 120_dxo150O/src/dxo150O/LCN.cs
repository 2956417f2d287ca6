/*
 * Implements the rsb:print keyword: the constructor takes the node's text and the printtofeed and
 * literal flags, and Hl writes the resulting bytes to the context's output and also to the feed
 * writer bkg when printtofeed is set. R returns the text verbatim when literal is set and
 * otherwise evaluates it as a template.
 */
#region Imports

using System;
using dx150O;
using dtt150O;

#endregion

namespace dxo150O
{
internal sealed class LCN : Lxs

{
	private LfN template;
	private Lkm node;
	private LNm text = new LNm();
	internal bool O = false;
	internal bool V = false;

	public LCN(Lkm node)
	{
		this.node = node;
		text.nD(this.node.W);
		int index;
		LGU attributes;
		Lkk attribute;
		string name;
		string value;

		for(index = 0, attributes = this.node.cbb.b(); attributes.He(); index++)
		{
			attribute = (Lkk)attributes.HX();
			name = attribute.O();
			value = attribute.g();

			if (LNG.b(name, "printtofeed") && value.ToLower().Equals("true"))
			{
				V = true;
				continue;
			}

			if (LNG.b(name, "literal") && value.ToLower().Equals("true"))
			{
				O = true;
				continue;
			}

			// Any other attribute lands here, and so does printtofeed or literal with a value
			// other than true.
			throw new LVE("rsb:print", "Unknown attribute \"" + name + "\".", this.node);
		}
	}

	internal void N(string value)
	{
		text.nD(value);
	}

	public void Hl(LOW context)
	{
		context.i();
		context.Va(node.cbd);

		try
		{
			byte[] data = IH(context, LBm.cdo);
			LxZ output = context.U();

			if (output != null)
			{
				output.HX(data);
			}

			if (V && context.bkg != null)
			{
				context.bkg.HX(data);
			}
		}
		catch (Exception ex)
		{
			throw new LVE("rsb:print", LkV.U(ex), node);
		}
	}

	internal byte[] IH(LOW context, bool alternateEncoding)
	{
		byte[] data = null;

		if (alternateEncoding)
		{
			data = LkD.t(R(context));
		}
		else
		{
			data = LkD.h(R(context));
		}

		return data;
	}

	internal string R(LOW context)
	{
		string result = "";

		if (O)
		{
			result = text.ToString();
		}
		else
		{
			// The template is built on first use and then reused, so later runs evaluate the same
			// template against the new context.
			if (template == null) template = new LfN(text.ToString(), node, false);

			result = template.d(context);
		}

		return result;
	}
}
}
