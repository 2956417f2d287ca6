/*
 * Assertion helpers; AssertTrue forwards with a fixed message, and the empty AssertWithMessage
 * ignores the condition.
 */
namespace DataProviders {
	internal class DebugAssert {

		/* Methods */
		public static void AssertTrue(bool condition)
		{
			DebugAssert.AssertWithMessage(condition, "Assertion");
		}
		public static void AssertWithMessage(bool condition, string message)
		{
		}
	} /* class DataProviders.DebugAssert */
} /* Package DataProviders */
