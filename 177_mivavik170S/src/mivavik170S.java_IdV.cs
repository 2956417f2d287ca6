/*
 * Creates IAc parsers over the given rows with the stored settings.
 */
namespace mivavik170S
{
	internal sealed class IdV : Idl
    {
		protected internal IdV(IRs settings)
		{
			c = settings;
		}
		internal override IAV BF(IAz rows)
		{
			IAV parser = new IAc(this.c,rows);
			return parser;
		}
	}
}
