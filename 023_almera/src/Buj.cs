/*
 * Implements the set tag: it assigns an attribute value, applies a namespace, or copies another
 * item into a target item. Settings come either from element attributes or from plain strings; the
 * string form is used by the multi-set tag. A resolves the target item, then evaluates and applies
 * each configured part. NB and Fg are virtual so a subclass can change how the value is obtained
 * and which tag name errors report.
 */
using System;

namespace almera
{

	internal class Buj : BYL
	{
		private Bas _updateName;
		private Bas _attr;
		protected internal Bas _item;
		private Bas _updateNs;
		
		protected internal BCT _element;

		private Bas _copyFrom;


		public Buj(BCT elem)
		{
			_element = elem;

			System.String strItem = null;
			System.String strAttr = null;
			System.String strValue = null;
			System.String strNs = null;
			System.String strCopyFrom = null;

			BET it = _element.S.Fx();
			while(it.FS())
			{
				BCk attr = (BCk)it.FR();

				System.String strName = attr.t();
				System.String strVal = attr.P();

				if(strName.Equals("item"))
				{
					strItem = strVal;
				}
				else if(strName.Equals("attr"))
				{
					strAttr = strVal;
				}
				else if(strName.Equals("value"))
				{
					strValue = strVal;
				}
				else if(strName.Equals("ns"))
				{
					strNs = strVal;
				}
				else if(strName.Equals("copyfrom"))
				{
					strCopyFrom = strVal;
				}
				else
				{
					// Fg is virtual, so a subclass's tag name appears in errors even from this
					// base constructor.
					throw new BYr(Fg(), "Unknown attribute \"" + strName + "\".", _element);
				}
			}

			setAttributes(strItem, strAttr, strValue, strNs, strCopyFrom);
		}

		/// <summary>
		/// This form leaves _element null, so a missing value yields "" rather than body output.
		/// </summary>
		public Buj(System.String strItem, System.String strAttr, System.String strValue, System.String strNs, System.String strCopyFrom)
		{
			setAttributes(strItem, strAttr, strValue, strNs, strCopyFrom);
		}

		private void setAttributes(System.String strItem, System.String strAttr, System.String strValue, System.String strNs, System.String strCopyFrom)
		{
			if(strItem != null)
			{
				this._updateName = new Bas(strItem, _element);
			}

			if(strAttr != null)
			{
				this._attr = new Bas(strAttr, _element);
			}

			if(strValue != null)
			{
				this._item = new Bas(strValue, _element);
			}

			if(strNs != null)
			{
				this._updateNs = new Bas(strNs, _element);
			}

			if(strCopyFrom != null)
			{
				this._copyFrom = new Bas(strCopyFrom, _element);
			}

			// Validation runs after all expressions are built. Either attr or item is required,
			// and copyfrom cannot be combined with attr.
			if(_attr == null && _updateName == null)
			{
				throw new BYr(Fg(), "The 'attr' or the 'item' parameter  must be specified.", _element);
			}

			if(_copyFrom != null && _attr != null)
			{
				throw new BYr(Fg(), "You cannot copy an item into an attribute.", _element);
			}
		}


		public void  Fd(BdX ec)
		{
			ec.f();

			ec.vx(_element.bza);

			Buj.A(this, ec);
		}

		public static void  A(Buj update_node, BdX ec)
		{
			BaL targetItem = null;
			if (update_node._updateName != null)
			{
				// A named item is looked up with ec.h; otherwise the target is ec.G().
				targetItem = ec.h(update_node._updateName.A(ec));
			}
			else
			{
				targetItem = ec.G();
			}

			System.String targetAttr = null;
			if (update_node._attr != null)
			{
				targetAttr = update_node._attr.A(ec);
			}

			if(targetAttr != null)
			{
				// The value, including any body rendering, is produced before the item/attr
				// conflict check below.
				System.String value = update_node.NB(ec);

				int attrIdx = targetAttr.IndexOf('.');
				if(update_node._updateName != null && attrIdx >= 0)
				{
					throw new BYr(update_node.Fg(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + update_node._updateName.A(ec) + " and attr parameter specified is " + targetAttr + ".", update_node._element);
				}

				// With no item parameter, attr "user.name" sets attribute "name" on ec.h("user").
				if(attrIdx >= 0)
				{
					BaL item = ec.h(BvN.n(targetAttr, 0, attrIdx));
					item.HS(BvN.q(targetAttr, attrIdx + 1), value);
				}
				else
				{
					targetItem.HS(targetAttr, value);
				}
			}

			if (update_node._updateNs != null)
			{
				BWP ns = new BWP(update_node._updateNs.A(ec));
				if (ns != null)
				{
					// The namespace always goes to targetItem, even when a dotted attr wrote to a
					// different item.
					targetItem.Hx(ns.J, ns.I);
				}
				else
				{
					throw new BYr(update_node.Fg(), "Invalid namespace: " + update_node._updateNs.A(ec), update_node._element);
				}
			}

			if(update_node._copyFrom != null)
			{
				// The source is looked up with ec.E; a null result is an error. Otherwise it is
				// merged into the target by HM with true.
				BaL item = ec.E(update_node._copyFrom.A(ec));
				if(item == null)
				{
					throw new BYr(update_node.Fg(), "The item " + update_node._copyFrom.A(ec) + " does not exist.", update_node._element);
				}
				targetItem.HM(item, true);
			}
		}

		protected internal virtual System.String Fg()
		{
			System.String tagName = "rsb:set";
			return tagName;
		}

		protected internal virtual System.String NB(BdX cx)
		{
			System.String value = "";

			if (_item == null && _element != null)
			{
				// no value attribute: the value is the output of the tag body
				BYY oldWriter = null;
				// The output writer is swapped for a BvG while the children run, and the finally
				// block restores the previous writer even if a child throws. The captured text is
				// passed through BCf.k.
				try
				{
					BvG writer = new BvG();
					oldWriter = cx.yB();
					cx.vS(writer);

					BEi children = _element.A();
					BET it = children.Fx();
					while (it.FS())
					{
						BCT child = (BCT)it.FR();
						BYL childElem = (BYL)child.bzd;
						if (childElem != null)
						{
							childElem.Fd(cx);
						}
					}

					value = BCf.k(writer.r());
				}
				finally
				{
					cx.vS(oldWriter);
				}
			}
			else if (_item != null)
			{
				value = _item.A(cx);
			}

			return value;
		}
	}
}
