/*
 * Implements a throw command that always ends Hl with an LVE. The code attribute is required.
 * Message ("desc…" or "mes…") and details attributes default to empty expressions. All three are
 * evaluated at run time, and details is attached through U.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal sealed class LCh : Lxs
	{
		private LfN code;

		private LfN details;

		private LfN message;

		private Lkm node;

		public LCh(Lkm source)
		{
			node = source;
			LGU enumerator = node.cbb.b();
			while (enumerator.He())
			{
				Lkk attribute = (Lkk)enumerator.HX();
				string name = attribute.O();
				string value = attribute.g();
				if (name.Equals("code"))
				{
					code = new LfN(value, node);
				}
				else
				{
					// Prefix matching means names such as "description" or "message" both set the
					// message.
					if (name.StartsWith("desc") || name.StartsWith("mes"))
					{
						message = new LfN(value, node);
					}
					else
					{
						if (name.StartsWith("details"))
						{
							details = new LfN(value, node);
						}
						else
						{
							throw new LVE("rsb:throw", "Unknown attribute " + name + ".", node);
						}
					}
				}
			}
			if (code == null)
			{
				throw new LVE("rsb:throw", "Attribute code must be specified.", node);
			}
			if (message == null)
			{
				message = new LfN("", node);
			}
			if (details == null)
			{
				details = new LfN("", node);
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(node.cbd);
			LVE lVE = new LVE(code.d(context), message.d(context), node);
			lVE.U(details.d(context));
			throw lVE;
		}
	}
}
