/*
 * Base for parsed shell commands. It holds the prefix tokens read before the command, which o()
 * returns.
 */
namespace mivavik170S
{
	internal abstract class Idz
    {
		protected internal AAE<string> Y;

        protected internal Idz(AAE<string> prefixes)
        {
            this.Y = prefixes;
        }
        public AAE<string> o()
		{
			AAE<string> result = this.Y;
			return result;
		}
	}
}
