using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for Import.
	/// </summary>
	internal sealed class ImportTag: GRE
	{
		private GlV lib;
		protected internal GuX node;
		private GlV ns;
		private GlV prefix;
		public ImportTag(GuX node)
		{
			this.node=node;
			GKy.U(node.U());
			
			//set attributes
			GaS e = node.cgh.N();
			for ( ; e.dg(); )
			{
				// get attribute element
				Guu attribute=(Guu)e.Oz();
				
				// get attribute name and value as string
				string att_name=((Guu)attribute).V();
				string att_value=((Guu)attribute).s();

				if (Gja.r(att_name, "lib"))
				{
					this.lib = new GlV (att_value,node);
				}
				else if (Gja.r(att_name, "prefix"))
				{
					this.prefix = new GlV (att_value,node);
				}
				else if (Gja.r(att_name, "ns"))
				{
					ns = new GlV (att_value,node);
				}
				else 
				{
					throw new GpO("rsb:import","Unknown attribute "+att_name+".",node);
				}
			}

			// check attributes lib must be specified
			if (this.lib == null)
			{
				throw new GpO("rsb:import","Attribute 'lib' must be specified for rsb:import.",node);
			}
			// if prefix, then also ns must be defined
			if (this.prefix != null && this.ns == null)
			{
				throw new GpO("rsb:import","Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.",node);
			}
		}

		public void KY(GKa renv)
		{
			GVG list = renv.m();
			// Namespace and prefix are passed as null when they are absent.
			list.an(this.lib.j(renv), this.ns!=null?ns.j(renv):null, this.prefix!=null?prefix.j(renv):null);			
		}
	}
}
