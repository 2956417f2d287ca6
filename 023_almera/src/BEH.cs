/*
 * Removes either a single attribute or a whole item, chosen by the item, attr and ns attributes
 * parsed in the constructor. Fd first resolves the target node, then optionally applies a
 * namespace to it, then removes the attribute or the item. Item names starting with an underscore
 * cannot be deleted.
 */
using System;

namespace almera
{
	internal sealed class BEH : BYL
	{
		private Bas _attr;
		internal System.String _attrName;
		private Bas _item;
		private BCT _element;
		private Bas _ns;
		internal BaL _node = null;
		
		public BEH(BCT elem)
		{
            _element = elem;
			
			BET it = _element.S.Fx();
			while (it.FS())
			{
				BCk attr = (BCk) it.FR();
				
				System.String strName = attr.t();
				System.String strVal = attr.P();
				
				if(BvN.k(strName, "item"))
				{
					_item = new Bas(strVal, _element);
				}
				else if (BvN.k(strName, "attr"))
				{
					// the full path is in the value
					_attr = new Bas(strVal, _element);
				}
				else if(BvN.k(strName, "ns"))
				{
					_ns = new Bas(strVal, _element);
				}
				else
				{
					throw new BYr("rsb:unset", "Unknown attribute \"" + strName + "\".", _element);
				}
			}
		}
		
		public void Fd(BdX ec)
		{
			ec.f();
			
			ec.vx(_element.bza);
			
			int nTok;
			// Without an item attribute, the node defaults to ec.G().
			if (_item != null)
			{
				_node = ec.z(_item.A(ec));
			}
			else
			{
				_node = ec.G();
			}
			if (_attr != null)
			{
				_attrName = _attr.A(ec);
				nTok = 0;
				// A dotted attr overrides the item attribute's node. For example, "user.name"
				// gives nTok 4, the node ec.z("user") and the attribute name "name".
				if ((nTok = _attrName.IndexOf('.')) != - 1)
				{
					_node = ec.z(BvN.n(_attrName, 0, nTok));
					_attrName = BvN.q(_attrName, nTok + 1);
				}
			}

			if (_ns != null)
			{
				BWP SelectedNS = new BWP(_ns.A(ec));
				if (SelectedNS != null)
				{
					// The namespace is applied only when a node was resolved; with a null node it
					// is silently ignored.
					if (_node != null)
					{
						_node.HT(SelectedNS.J, SelectedNS.I);
					}
				}
				else
				{
					throw new BYr("rsb:unset", "Invalid namespace declaration: " + _ns.A(ec), _element);
				}
			}

			// When the node lookup yields null, nothing is removed and no error is raised.
			if(_node != null)
			{
				if(_attrName != null)
				{
					// unset a single attribute
					_node.Nw(_attrName);
				}
				else if(_item != null)
				{
					// remove the item; items whose name starts with an underscore are protected
					if (_item.A(ec).StartsWith("_"))
					{
						throw new BYr("rsb:unset", "You cannot delete an item whose name start with _ :" + _item.A(ec), _element);
					}
					else
					{
						ec.y(_item.A(ec));
					}
				}
			}
		}
	}
}
