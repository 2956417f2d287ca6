/*
 * Captures the reply's "handle" value, which WXl.T stores after opening.
 */
namespace rxo220u
{
    internal sealed class WXV : uh
    {
        public string n = "";

        public void yJ(cOA result)
        {
            n = result.MH("handle");
        }
    }
}
