/*
 * Mutable holder for a few string fields, a flag that starts as true, and an EZo context that can
 * be replaced.
 */
namespace sx230X
{
	public class EvY
	{
		public string v = "";
		private EZo context;
		public string w;
		public string C;
		public bool D = true;
		public EvY(EZo context)
		{
			this.context = context;
		}
		public EZo u()
		{
			return this.context;
		}
		public void E(EZo context)
		{
			this.context = context;
		}
	}
}
