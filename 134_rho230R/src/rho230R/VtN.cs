/*
 * Forwards each public call to the object in p; COY first passes any nonzero O through jrr, g and
 * p before forwarding.
 */
using System.Xml.Serialization;
using System.ComponentModel;using System.Reflection;
namespace rho230R
{
#region Base
internal sealed class VtN : VtO, VtU
	{
		public void COO(bool value)
		{
			p.COO(value);
		}
		public void COU(bool value)
		{
			p.COU(value);
		}
		public override void nd()
		{
			base.nd();
			p.nd();
		}
		public void COY(Vti value)
		{
			// Zero in O means there is nothing to pass on, so only the forward at the end runs.
			bool noHandle = O == 0L;
			if (!noHandle)
			{
				jrr.Q(O);
				g.A(O);
				p.COW(O);
				p.J();
				// Resetting O makes a later COY call skip this block.
				O = 0L;
			}
			p.COY(value);
		}
		public void GW(byte[] buffer, int offset, int count)
		{
			p.GW(buffer, offset, count);
		}
		public void iE(int value)
		{
			p.iE(value);
		}
		public void COE(int value)
		{
			p.COE(value);
		}
		public void COE()
		{
			p.COE();
		}
		public void COO()
		{
			p.COO();
		}
		public void COX(string value)
		{
			p.COX(value);
		}
		public void COW(long value)
		{
			p.COW(value);
		}
	}
	#endregion
}
