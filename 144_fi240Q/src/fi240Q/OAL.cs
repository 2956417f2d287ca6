/*
 * Implements OVU: df returns false for functions whose name matches an OAs.I entry and true
 * otherwise; other members return null or nothing.
 */
namespace fi240Q
{
	internal sealed class OAL : OVU
	{
		public OjN fW(OLB a)
		{
			return null;
		}

		public OjN ql(string a, int b, string c)
		{
			return null;
		}

		public void fd(OjN a)
		{

		}

		public bool df(FBO table, OLB function)
		{
			for (int index = 0; index < OAs.I.Length; index++)
			{
				if(jF.on(function.C(), OAs.I[index]))
					return false;
			}

			return true;
		}
	}
}
