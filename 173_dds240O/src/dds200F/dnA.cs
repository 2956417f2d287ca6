/*
 * Returns a new dnr from uo and null from ud; wV casts the connection to rA and returns what dnf.J
 * says about it.
 */
using dds200F;

namespace dds200F 
{	internal class dnA : tH 
	{	public pt uo() 
		{	pt operation = new dnr();
			return operation;
		}
		public pt ud() 
		{	pt operation = null;
			return operation;
		}
		public bool wV(qr connection) 
		{	bool result = dnf.J((rA)connection);
			return result;
		}
	}
}
