/*
 * Implements a try command. Hl runs the child scripts, and any CodedException, or any other
 * exception wrapped as a CodedException with code "system", goes to the registered handlers in the
 * order He added them. Each handler receives the error, runs, and reports through V whether it
 * handled it. The first handler that does stops the search, and the error is rethrown if none
 * does. A single LfU child acts as the finally block and runs after the body in every case.
 */
using System;
using dxo110O;
namespace dxo150O
{
	internal sealed class LCT : Lxs, LVV
	{
		private LGY handlers;

		private Lkm node;

		private LfU finallyBlock = null;

		public LCT(Lkm source)
		{
			node = source;
			handlers = new LGY();
			if (source.cbb != null && source.cbb.R() != 0)
			{
				throw new LVE("rsb:try", "rsb:try should not have any attributes.", node);
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(node.cbd);
			try
			{
				LGY children = node.Y();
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
			}
			catch (CodedException error)
			{
				this.HandleError(error, context);
			}
			catch (System.Exception ex)
			{
				CodedException error = new CodedException("system", LkV.U(ex));
				this.HandleError(error, context);
			}
			finally
			{
				if (finallyBlock != null)
				{
					finallyBlock.Hl(context);
				}
			}
		}

		/// <summary>
		/// Handlers are tried in registration order. A handler that runs but does not mark the
		/// error handled lets the next one run.
		/// </summary>
		private void HandleError(CodedException error, LOW context)
		{
			bool handled = false;
			int index = 0;
			while (index < handlers.R())
			{
				LVO handler = (LVO)handlers.c(index);
				handler.M(error);
				handler.Hl(context);
				if ((handled = handler.V()))
				{
					break;
				}
				index++;
			}
			if (!handled)
			{
				throw error;
			}
		}

		/// <summary>
		/// Registers LVO children as handlers and at most one LfU child as the finally block. Both
		/// are passed to node.V. A second LfU throws.
		/// </summary>
		public void He(Lkm child)
		{
			if (child.u is LVO)
			{
				node.V(child);
				handlers.N(child.u);
			}
			else
			{
				if (child.u is LfU)
				{
					if (finallyBlock == null)
					{
						finallyBlock = (LfU)child.u;
					}
					else
					{
						throw new LVE("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", node);
					}
					node.V(child);
				}
			}
		}
	}
}
