/*
 * Forwards wy and Jg unchanged to a private ASk instance created with each ASU.
 */
namespace valritec
{
	internal class ASU : FR
	{
		public override AhV<string> wy()
		{
			AhV<string> result = inner.wy();
			return result;
		}
		public override string Jg(string name, TW options)
		{
			string result = inner.Jg(name, options);
			return result;
		}
		private ASk inner = new ASk();
	}
}
