using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Has no info description (cq returns null); Yb only passes its parameters to y.
	/// </summary>
	internal class DiscoveryOperation: NxJ, CW
	{
		public string cq()
		{
			return null;
		}

		public void Yb(NaF param)
		{
			this.y(param);
		}
	}
}
