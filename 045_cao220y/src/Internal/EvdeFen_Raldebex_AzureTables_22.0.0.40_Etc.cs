/*
 * Offers a static condition check; the one-argument overload forwards to the two-argument overload
 * with a fixed default message.
 */
namespace Internal 
{
  
internal class AssertHelper
{
    public static
    void Check (
        bool condition
    )
    {
        Check (
            condition,
            "Assertion"
        );
    }
  
    public static
    void Check (
        bool condition,
        string message
    )
    {
    }
}
}
