/*
 * Creates IOW parsers from the settings, a root path node and two node arrays, all passed
 * unchanged.
 */
namespace mivavik170S
{
	internal sealed class Idy : Idl
    {
		private readonly IdU root;
		private readonly IdU[] firstNodes;
		private readonly IdU[] secondNodes;
		protected internal Idy(IRs settings,IdU root, IdU[] firstNodes, IdU[] secondNodes)
		{
			c = settings;
			this.root = root;
			this.firstNodes = firstNodes;
			this.secondNodes = secondNodes;
		}
		internal override IAV BF(IAz rows)
		{
			IAV parser = new IOW(this.c, rows, this.root, firstNodes, secondNodes);
			return parser;
		}
	}
}
