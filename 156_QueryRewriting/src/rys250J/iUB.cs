/*
 * Empty class whose private constructor prevents instances outside it.
 */
namespace rys250J
{
    internal class iUB
    {

        private iUB()
        {
        }
    }
}
