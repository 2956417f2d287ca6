/*
 * Assert forwards a condition to Verify with the fixed message "Assertion".
 */
namespace SalesforceConnector
{
internal class Assertions
{
	public static void Assert(bool condition)
	{
		Assertions.Verify(condition, "Assertion");
	}

	public static void Verify(bool condition, string message)
	{
	}
}
}
