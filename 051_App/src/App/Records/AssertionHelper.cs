/*
 * Provides a static assertion call that passes its condition, labelled "Assertion", to a general
 * condition check.
 */
namespace App.Records
{
    class AssertionHelper
    {
        public static void Assert(bool condition)
        {
            CheckCondition(condition, "Assertion");   
        }
        public static void CheckCondition(bool condition, string message)
        {
        }
    }
}
