/*
 * Creates IAq parsers that fill rows using the stored settings and root path node.
 */
namespace mivavik170S
{
	internal sealed class Idm : Idl
    {
		private readonly IdU root;

		protected internal Idm(IRs settings, IdU root)
		{
			this.c = settings;
			this.root = root;
		}
		internal override IAV BF(IAz rows)
		{
			IAV parser = new IAq(this.c, rows, this.root);
			return parser;
		}
	}
}
