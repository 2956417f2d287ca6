using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for NotNull.
	/// </summary>
	internal sealed class NotNullTag: Glh
	{
		public NotNullTag(GuX node)
		{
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
					throw new GpO("rsb:notnull","Unknown attribute "+att_name+".",y);
				}
			}
			// Sets the check kind to "notnull"; the base tag runs the shared logic.
			this.N = "notnull";
	
			// do check
			if (boo == null && Y == null)
			{
				throw new GpO("rsb:notnull","Attribute 'attr' must be specified for rsb:notnull.",y);
			}
		}
	}
}
