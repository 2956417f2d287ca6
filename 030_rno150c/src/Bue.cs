/*
 * Reads an import tag that requires lib and allows ns and prefix, keeping each as an unevaluated
 * expression. Construction fails on an unknown attribute, a missing lib, or a prefix given without
 * ns. When fE runs, it evaluates the expressions against the running context and passes all three
 * results to the object returned by context.b().
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;
namespace rno150c
{
	internal sealed class Bue : BiF
	{
		private Bug lib;

		protected internal BCu b;

		private Bug ns;

		private Bug prefix;

		public Bue(BCu tag)
		{
			this.b = tag;
			BDC.w(tag.G());

			Bvo enumerator = b.s.V();

			while (enumerator.fP())
			{
				BCY attribute = (BCY)enumerator.fT();

				string localName = attribute.U();

				string value = attribute.O();

				if (BAB.l(localName, "lib"))
				{
					lib = new Bug(value, b);
				}
				else if (BAB.l(localName, "prefix"))
				{
					this.prefix = new Bug(value, b);
				}
				else if (BAB.l(localName, "ns"))
				{
					this.ns = new Bug(value, b);
				}
				else
				{
					throw new BYv("rsb:import", "Unknown attribute " + localName + ".", b);
				}
			}

			if (lib == null)
			{
				throw new BYv("rsb:import", "Attribute 'lib' must be specified for rsb:import.", b);
			}

			// ns alone is accepted, but prefix alone is rejected.
			if (this.prefix != null && this.ns == null)
			{
				throw new BYv("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", b);
			}
		}

        public void fE(BDi context)
        {
            BDk bDk = context.b();
			// The expressions are evaluated on every call, so their results can differ between
			// runs. An absent ns or prefix is passed as null rather than as an empty string.
			bDk.Jr(lib.p(context), (this.ns != null) ? this.ns.p(context) : null, (this.prefix != null) ? this.prefix.p(context) : null);
		}
	}
}
