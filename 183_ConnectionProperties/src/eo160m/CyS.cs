/*
 * Abstract base whose subclasses supply H and D over a CmI; each instance gets its own Separator,
 * created disabled with name PERIOD and symbol ".".
 */
namespace eo160m
{
	internal abstract class CyS
	{
		private CyS.Separator separator;
		protected internal abstract int H(CmI item);
		protected internal abstract CyW D(CmI item, int index);
		public CyS()
		{
			this.separator = new CyS.Separator();
		}

		private sealed class Separator
		{
			public string Name;
			public string Symbol;
			public bool Enabled;
			public ClW<string, int> Lookup;
			public Separator()
			{
				Name = "PERIOD";
				Symbol = ".";
				Enabled = false;
				Lookup = null;
			}
		}
	}
}
