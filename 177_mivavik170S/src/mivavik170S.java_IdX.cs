/*
 * Creates IOI parsers that fill rows through the stored path nodes and settings.
 */
namespace mivavik170S
{
	internal sealed class IdX : Idl
    {
		private readonly IdU[] nodes;
		protected internal IdX(IRs settings, IdU[] nodes)
		{
			this.c = settings;
			this.nodes = nodes;
		}

		internal override IAV BF(IAz rows)
		{
			IAV parser = new IOI(this.c, rows, nodes);
			return parser;
		}
	}
}
