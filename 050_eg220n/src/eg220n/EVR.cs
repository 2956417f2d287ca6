/*
 * Carries one EnK in the public field S, which stays null until a caller assigns it.
 */
namespace eg220n
{
    internal sealed class EVR
    {
        public EnK S = null;
    }
}
