/*
 * Maps each requirement name to a list of strings; the map starts empty.
 */
namespace fn220P
{
    internal class SecurityRequirement
    {
        private kuf<string, kty<string>> requirements = new kuf<string, kty<string>>();
    }
}
