/*
 * A parameterless FirstKeyOnlyFilter; Kt returns the same fixed JSON object every time.
 */
using fendavel;
namespace fendavel
{
	internal sealed class RoW :Rcx
	{
		public static RoW H()
		{
			RoW filter = new RoW();
			return filter;
		}

		public override string Kt()
		{
			string result = "{\"type\":\"FirstKeyOnlyFilter\"}";
			return result;
		}
	}
}
