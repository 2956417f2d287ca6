namespace rfo230H
{
	/// <summary>
	/// Apply Assertions in codes.
	/// </summary>
	internal class AssertHelper
	{
		/// <summary>
		/// Assertions the specified assert.
		/// </summary>
		/// <param name="assert">if set to <c>true</c> [assert].</param>
		public static void L(bool assert)
		{
			// The check method is empty, so assertions never fail.
			M(assert, "Assertion");
		}

		/// <summary>
		/// Assertion hook; the check is disabled.
		/// </summary>
		/// <param name="assert">if set to <c>true</c> [assert].</param>
		/// <param name="message">The message.</param>
		public static void M(bool assert, string message)
		{
		}
	}
}
