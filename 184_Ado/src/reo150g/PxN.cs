/*
 * Registers a library for the running script. The constructor validates the 'lib', 'prefix' and
 * 'ns' attributes. IE evaluates them against the context and hands them to the context's registry.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.VisualBasic;

namespace reo150g
{
	internal sealed class PxN:PNa
	{
		protected internal Poo p=null;
		private Pst library=null;
		private Pst nameSpace=null;
		private Pst prefix=null;

		public PxN(Poo element)
		{
			this.p=element;
			// PxJ.R is called with the element's G() result before any attribute is checked, so it
			// runs even when validation then fails.
			PxJ.R(element.G());

			PtY attributes=this.p.n.s();
			while(attributes.Ic())
			{
				PoD attribute=(PoD)attributes.Iy();
				String name=attribute.A();
				String value=attribute.C();

				if(Prv.G(name,"lib"))
				{
					this.library=new Pst(value,this.p);
				}
				else if(Prv.G(name,"prefix"))
				{
					this.prefix=new Pst(value,this.p);
				}
				else if(Prv.G(name,"ns"))
				{
					this.nameSpace=new Pst(value,this.p);
				}
				else
				{
					throw new PFq("rsb:import","Unknown attribute "+name+".",this.p);
				}
			}
			
			if(this.library==null)
			{
				throw new PFq("rsb:import","Attribute 'lib' must be specified for rsb:import.",this.p);
			}

			// ns may appear alone, but prefix needs ns.
			if(this.prefix!=null&&this.nameSpace==null)
			{
				throw new PFq("rsb:import","Attribute 'ns' must be specified with the 'prefix' attribute in rsb:import.",this.p);
			}
		}

		public void IE(Pxr context)
		{
			Pvc registry=context.K();
			// An absent ns or prefix is passed as null, not as an empty string.
			registry.fg(this.library.o(context),this.nameSpace!=null?this.nameSpace.o(context):null,this.prefix!=null?this.prefix.o(context):null);
		}
	}
}
