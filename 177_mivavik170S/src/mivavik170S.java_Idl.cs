/*
 * Base for factories that build a parser filling a given row list.
 */
namespace mivavik170S
{
	internal abstract class Idl
    {
		protected internal IRs c;

		internal abstract IAV BF(IAz rows);
	}
}
