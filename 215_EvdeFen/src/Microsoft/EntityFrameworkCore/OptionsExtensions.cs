/*
 * Holds one public static read-only flag, USESBYTE, set to false.
 */
namespace Microsoft.EntityFrameworkCore
{
    public static class OptionsExtensions
    {
        public static readonly bool USESBYTE = false;
    }
}
