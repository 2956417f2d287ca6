/*
 * Holds a list of ship-to Address entries built from response text and writes them back out as
 * XML. The addressMode flag set through SetAddressMode is applied to each new entry in AddItem and
 * again to every entry in BuildXml, so a change takes effect at the next build. SetAddressCount
 * grows the list with blank addresses or, when the target is smaller, passes the target to
 * Items.i.
 */
namespace QuickBooksAdapter
{
	internal sealed class ShipToAddressGroup: LineList
	{
		private bool addressMode=false;

		public void SetAddressMode(bool p) {addressMode=p;}
		
		internal ShipToAddressGroup(object owner, string name, string groupName, string retName, string groupRetName, int addUsage, int modUsage, int queryUsage)
			: base(owner, name, groupName, retName, groupRetName, addUsage, modUsage, queryUsage)
		{
			addressMode=false;
		}

		public override void AddItem(string p)
		{
			Address shipToAddressRet;
			if( this.Items == null )
			{
				this.Items = new ItemList();
			}

			shipToAddressRet = new Address(this.s(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
			shipToAddressRet.Xm(addressMode);
			shipToAddressRet.W("12.0");
			((FieldDescriptor)shipToAddressRet).u("12.0");
			shipToAddressRet.V(p, false);
			this.Items.Add(shipToAddressRet);
		}

		internal override string BuildXml()
		{
			if( this.Items == null )
			{
				return "";
			}

			string sBuf ="";

			for( int i = 0; i < this.Items.v(); ++i )
			{
				Address shipToAddressRet = (Address)this.Items.q(i);
				shipToAddressRet.Xm(addressMode);
				if(!shipToAddressRet.IsEmpty())
				{
					continue;
				}
				sBuf += shipToAddressRet.MG();
			}

			return sBuf;

		}

		public int GetAddressCount()
		{
			return this.Items.v();
		}

		/// <summary>
		/// Example: with 2 entries and location 5, diff is 3 and three blank addresses are
		/// appended; with location 1, diff is -1 and the else branch is skipped.
		/// </summary>
		public void SetAddressCount( int location )
		{
			int diff = location - this.GetAddressCount();

			if( diff < 0 )
			{
				this.Items.i( location );
			}
			else
			{
				while( diff > 0 )
				{
					Address shipToAddressRet = new Address(this.s(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
					shipToAddressRet.W("12.0");
					((FieldDescriptor)shipToAddressRet).u("12.0");
					this.Items.Add(shipToAddressRet);
					--diff;
				}
			}
		}
	}
}
