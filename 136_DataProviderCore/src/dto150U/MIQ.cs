/*
 * Handles rsb:import: the constructor checks the 'lib', 'prefix' and 'ns' attributes and turns
 * each into an expression. oE evaluates them against the context and hands the results to the
 * importer returned by context.c().
 */
namespace dto150U
{
	using System;

	internal sealed class MIQ : MQt
	{
		private Max library;
		private Max prefix;
		private Max ns;
		protected internal MHH A;

		public MIQ(MHH node)
		{
			A = node;
			MIS.O(node.a());
			Mxl attributes = A.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (MwB.k(name, "lib"))
				{
					library = new Max(value, A);
				}
				else if (MwB.k(name, "prefix"))
				{
					prefix = new Max(value, A);
				}
				else if (MwB.k(name, "ns"))
				{
					ns = new Max(value, A);
				}
				else
				{
					throw new MfY("rsb:import", "Unknown attribute " + name + ".", A);
				}
			}
			if (library == null)
			{
				throw new MfY("rsb:import", "Attribute 'lib' must be specified for rsb:import.", A);
			}
			// 'prefix' needs 'ns', but 'ns' alone is allowed.
			if ((prefix != null) && (ns == null))
			{
				throw new MfY("rsb:import", "Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.", A);
			}
		}

		public void oE(MIw context)
		{
			MBK importer = context.c();
			// An absent ns or prefix is passed as null rather than evaluated.
			importer.KY(library.W(context), (ns != null) ? ns.W(context) : null, (prefix != null) ? prefix.W(context) : null);
		}
	}
}
