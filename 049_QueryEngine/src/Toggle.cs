/*
 * Exposes one boolean flag through Enabled(), false by default.
 */
namespace QueryEngine
{
	internal class Toggle
	{
		private bool enabled;

		[System.Runtime.CompilerServices.SpecialName]
		public bool Enabled()
		{
			return this.enabled;
		}

		public Toggle()
		{
		}
	}
}
