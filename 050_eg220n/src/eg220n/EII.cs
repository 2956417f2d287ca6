/*
 * Holds an Eyh reference set at construction, read by R and replaced by D, beside three public
 * fields.
 */
namespace eg220n
{
	internal class EII
	{

		private Eyh target;

		public string W;

		public string P;

		public string e = "";

		public bool i = true;

		public EII(Eyh value)
		{
			this.target = value;
		}

		public Eyh R()
		{
			Eyh result = this.target;
			return result;
		}

		public void D(Eyh value)
		{
			this.target = value;
		}
	}
}
