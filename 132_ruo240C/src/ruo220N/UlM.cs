/*
 * Parses a prelogin reply. It reads header entries (a type byte, then two rp values into k and C)
 * until type 255 and adds a closing 255 entry with length 0. It then reads each entry's C payload
 * bytes into G, in list order.
 */
using System;

namespace ruo220N
{
	internal sealed class UlM
	{
		private RMS<PreloginOption> options;

		protected internal UlM(USe stream)
		{
			this.options = new RMS<PreloginOption>();
			PreloginOption x = null;
			int tok;

			while (255 != (tok = stream.FV())) /// 0xFF
			{
				x = new PreloginOption(tok);
				x.k = stream.rp();
				x.C = stream.rp();
				options.Add(x);
			}
			x = new PreloginOption(tok);
			x.C = 0;
			x.k = 0;
			options.Add(x);

			nVO<PreloginOption> items = options.h();
			try
			{
				while (items.MoveNext())
				{
					PreloginOption xp = items.Current;
					// Payloads are read one after another in header order. k is not used to seek,
					// so the payloads must appear in the same order as the headers.
					if (xp.C > 0)
					{
						byte[] rd = stream.yO(xp.C);
						xp.G = rd;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
		}

		public RMS<PreloginOption> R()
		{
			RMS<PreloginOption> t = this.options;
			return t;
		}
	}
}
