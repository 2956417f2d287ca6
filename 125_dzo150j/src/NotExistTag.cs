using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for NotExist.
	/// </summary>
	internal sealed class NotExistTag: Glh
	{
		public NotExistTag(GuX node)
		{
			//set node
			this.y=node;
			this.s=null;
			
			//set attributes
			GaS e = y.cgh.N();
			for ( ; e.dg(); )
			{
				// get attribute element
				Guu attribute=(Guu)e.Oz();
				
				// get attribute name and value as string
				string att_name=((Guu)attribute).V();
				string att_value=((Guu)attribute).s();
					
				if (Gja.r(att_name, "attr"))
				{
					this.boo = new GlV (att_value,y);
				}
				else if (Gja.r(att_name, "action"))
				{
					this.C = att_value;
				}
				else if (Gja.r(att_name, "item"))
				{
					Y = new GlV (att_value,y);
				}
				else 
				{
					throw new GpO("rsb:notexist","Unknown attribute "+att_name+".",y);
				}
			}
			// This tag reuses the "null" check kind; its own name appears only in the
			// unknown-attribute error.
			this.N = "null";
	
			// do check
			if (boo == null && Y == null)
			{
				throw new GpO("rsb:null","Attribute 'attr' must be specified for rsb:null.",y);
			}
		}
	}
}
