using System;

namespace almera
{
	/// <summary> Tag that validates that a required setting is present.
	/// 
	/// </summary>
	internal sealed class BEY : BYL
	{
		/// <summary> Name of the item to validate.
		/// 
		/// </summary>
		protected internal Bas w = null;

		/// <summary> Name of the attribute to validate, optionally qualified
		/// with the item name as item.attr.
		/// 
		/// </summary>
		protected internal Bas O = null;

		/// <summary> Includes the message code to be used if the validation fails.</summary>
		protected internal Bas e = null;			
		protected internal Bas H = null;


        protected internal BCT bip;
		public BEY(BCT elem)
		{
			bip = elem;
			
			BET it = bip.S.Fx();
			while (it.FS())
			{
				BCk attr = (BCk) it.FR();
				
				System.String strName = attr.t();
				System.String strVal = attr.P();

				// Attribute names are matched case-insensitively. attr*, desc* and mes* are
				// matched by prefix.
				strName = strName.ToLower();
				
				if (strName.Equals("item"))
				{
					w = new Bas(strVal, bip);
				}
				else if (strName.StartsWith("attr"))
				{
					O = new Bas(strVal, bip);
				}
				else if(strName.Equals("code"))
				{
					e = new Bas(strVal, bip);
				}
				else if(strName.StartsWith("desc") || strName.StartsWith("mes"))
				{
					H = new Bas(strVal, bip);
				}
				else
				{
					throw new BYr("rsb:validate", "Unknown attribute " + strName + ".", bip);
				}
			}
			
			if (O == null && w == null)
			{
				throw new BYr("rsb:validate", "Attribute 'item' or 'attr' must be specified for rsb:validate.", bip);
			}
		}
		
		public void Fd(BdX ec)
		{
			ec.f();

			ec.vx(bip.bza);
			
			// See if the condition is met
			bool match = true;
			
            System.String attrName = "";
            System.String itemName = "";
			BaL srcNode = null; // source node
			int attrStart = 0; // start of fully qualified attribute
			
			// A qualified attr such as "item.attr" replaces the item given in the item parameter.
			if (w != null)
			{
				itemName = w.A(ec);
				srcNode = ec.z(itemName);
			}
			
			if (O != null)
			{
				attrName = O.A(ec);
				if((attrStart = attrName.IndexOf('.')) >= 0)
				{
					// the attribute is fully qualified, so parse
					// itemname.attrname
					itemName = BvN.n(attrName, 0, attrStart);
					srcNode = ec.z(itemName);
					attrName = BvN.q(attrName, attrStart + 1);
				}
				else if(w == null)
				{
					// we have global attribute
					srcNode = ec.t();
				}
			}
			
			if (match && srcNode == null)
				match = false;
			
			// if an attribute is named it must exist and have a value
			if (match && !BWf.o(attrName))
			{
				if (match && srcNode.n(attrName) <= 0)
				{
					match = false;
				}
				
				if (match)
				{
					match = !BWf.o(srcNode.q(attrName));
				}
			}
			
			if (!match)
			{
				System.String strMsgCode = "rsb:validate";
				if (e != null)
				{
					strMsgCode = e.A(ec);
				}
				
				System.String strMsg = "The ";
				if (BWf.o(attrName))
				{
					strMsg += itemName;
				}
				else
				{
					strMsg += attrName;
				}
				
				strMsg += " setting is required.";
				
				// A custom message replaces the generated "The X setting is required." text.
				if (H != null)
				{
					strMsg = H.A(ec);
				}
				
				throw new BYr(strMsgCode, strMsg, bip);
			}
		}
	}
}
