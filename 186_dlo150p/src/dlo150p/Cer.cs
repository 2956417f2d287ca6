/*
 * Implements rsb:default, the fallback branch of rsb:select. Construction fails unless the parent
 * element is named rsb:select, and running it executes each child operation in order.
 */
using System;

namespace dlo150p
{
	sealed class Cer: Cot
	{
		private Cxe element;

		public Cer(Cxe node)
		{
			element = node;
			ChG.S(element.t());
			if ( !element.t().S().Equals("rsb:select") )
			{
				throw new Cad("rsb:default", "rsb:default cannot be a child of " + element.t().S() + ".", element);
			}
		}

		public void jO(ChJ context)
		{
			context.D();
			context.@is(element.B);
			ObjectList children = element.w();
			ListEnumerator items = children.L();
			while ( items.jW() )
			{
				Cxe child = (Cxe) items.ji();
				Cot op = (Cot) child.N;
				// Children with no attached operation are skipped.
				if ( op != null )
				{
					op.jO(context);
				}
			}
		}
	}
}
