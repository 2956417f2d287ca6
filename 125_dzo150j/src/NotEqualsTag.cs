/*
 * Builds a not-equals tag from a node's attributes, storing 'attr' in boo, 'value' in m, 'item' in
 * Y and 'action' in C, and sets N to "notequals".
 */
using System;

namespace dzo150j
{
	/// <summary>
	/// Summary description for NotEquals.
	/// </summary>
	internal sealed class NotEqualsTag: Glh
	{
		public NotEqualsTag(GuX node)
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
				else if (Gja.r(att_name, "value"))
				{
					this.m = new GlV (att_value,y);
				}
				else if (Gja.r(att_name, "item"))
				{
					this.Y= new GlV (att_value,y);
				}
				else if (Gja.r(att_name, "action"))
				{
					this.C = att_value;
				}
				else 
				{
					// Any attribute name that Gja.r does not match with one of the four names
					// above stops construction.
					throw new GpO("rsb:notequals","Unknown attribute "+att_name+".",y);
				}
			}
			this.N = "notequals";

			
			// do check
			if (boo == null || m == null)
			{
				// Both 'attr' and 'value' are required, so an empty attribute set fails here after
				// the loop.
				throw new GpO("rsb:notequals","Attribute 'attr' and 'value' must be specified for rsb:notequal.",y);
			}

		}
	}
}
