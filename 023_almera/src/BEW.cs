/*
 * Runs a try block: the child elements execute in order, and failures go to registered catch
 * sections, with an optional finally section. FS registers BYC catch tags and at most one BaT
 * finally tag. Non-BYN exceptions are wrapped as a BYN with code "system", so catch sections see
 * one exception type.
 */
using System;

namespace almera
{
	
	internal sealed class BEW : BYL, BYv
	{
		private BEi nodes;
		private BCT bin;
		
		private BaT finallySection = null;
		public BEW(BCT elem)
		{
			bin = elem;
			nodes = new BEi();
			// Only a null or empty attribute collection is accepted.
			if (!(elem.S == null || elem.S.FR() == 0))
			{
				throw new BYr("rsb:try", "rsb:try should not have any attributes.", bin);
			}
		}
		
		public void Fd(BdX ec)
		{
			ec.f ();

			ec.vx (bin.bza);
			
			try
			{
				BEi children = bin.A();
				BET localIterator = children.Fx();
				while (localIterator.FS())
				{
					BCT child = (BCT)localIterator.FR();
					// Children without a bzd element are skipped.
					BYL childelem = (BYL) child.bzd;
					if (childelem != null)
					{
						childelem.Fd(ec);
					}
				}
			}
			catch (BYN e)
			{
				ExecuteCatchSection(e, ec);
			}
			catch (System.Exception e)
			{
				// Exceptions rethrown from ExecuteCatchSection in the BYN handler are not caught
				// here, because catch clauses only cover the try body.
				BYN e2 = new BYN("system", BCs.i(e));
				ExecuteCatchSection(e2, ec);
			}
			finally
			{
                // Runs after success, after a handled exception, and before an unhandled one
                // propagates.
                if (finallySection != null)
				{
					finallySection.Fd(ec);
				}
			}
		}
		
		private void  ExecuteCatchSection(BYN e, BdX ec)
		{
			bool handled = false;
			// traverse the catch sections to see
			// if any of them handle the exception
			
			BET it = nodes.Fx();
			while (it.FS())
			{
				BYC ctch = (BYC)it.FR();

				// Sections run in registration order, each receiving the exception and executing.
				// The first whose b() returns true ends the search.
				ctch.u(e);
				ctch.Fd(ec);
				if (handled = ctch.b())
				{
                    break;
				}
			}
			
			if (!handled)
			{
				// if this is not handled rethrow
				throw e;
			}
		}
		public void FS(BCT tag)
		{
			// Tags that are neither BYC nor BaT are ignored here.
			if (tag.bzd is BYC)
			{
				// add the catch node
				bin.q(tag);
				nodes.q(tag.bzd);
			}
			else if (tag.bzd is BaT)
			{
				if (finallySection != null)
				{
					throw new BYr("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bin);
				}
				finallySection = (BaT)tag.bzd;
				// add the custom <rsb:finally> node
				bin.q(tag);
			}
		}
	}
}
