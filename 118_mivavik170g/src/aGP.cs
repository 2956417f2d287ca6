/*
 * An empty class with only a public parameterless constructor.
 */
namespace mivavik170g
{
    class aGP
    {
        public aGP()
        {
        }
    }
}
