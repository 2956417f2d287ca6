/*
 * Streams formatter output to the feed writer bkg: HG writes the text that KT builds from
 * context.V(), Kz the text that HI builds from each item, and Ha the closing text from me. Each
 * non-empty piece is encoded, written and flushed at once, and an error passed to vu is rethrown
 * unchanged.
 */
#region Imports

using System;
using dx150O;
using dtt150O;
using dxp150O;

#endregion

namespace dxo150O
{
internal sealed class LCW : LxW, LxN

{
	private LDZ formatter = null;
	private LNm buffer = new LNm();

	public LCW(LDZ formatter)
	{
		this.formatter = formatter;
	}

	public void Kz(LOW context, LVs item)
	{
		LOE wrapper = new LOE(item);
		wrapper.U(false);
		string text = formatter.HI(wrapper);

		if (text != null && !text.Equals(""))
		{
			buffer.nD(text);
			Flush(context);
		}
	}

	public void Ha(LOW context)
	{
		string text = formatter.me();

		if (text != null && !text.Equals(""))
		{
			buffer.nD(text);
			Flush(context);
		}
	}

	private void Flush(LOW context)
	{
		byte[] data;

		try
		{
			data = LkD.h(buffer.ToString());

			if (context.bkg != null)
			{
				context.bkg.HX(data);
				context.bkg.HK();
			}

			// Starting a new buffer after each write means no text is sent twice.
			buffer = new LNm();
		}
		catch (Exception ex)
		{
			throw new CodedException("rsb:repsonse", "Unable to write to the response." +
				"The write failed because of the following error." + LkV.U(ex));
		}
	}

	public void vu(LOW context, CodedException error)
	{
		throw error;
	}

	public void HG(LOW context)
	{
		string text = formatter.KT(new LOE(context.V()), null);

		if (text != null && !text.Equals(""))
		{
			buffer.nD(text);
			Flush(context);
		}
	}
}
}
