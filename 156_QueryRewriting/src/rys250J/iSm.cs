/*
 * Has only a private constructor, so no code outside it can create instances.
 */
namespace rys250J
{
    internal class iSm {
        
        private iSm() {
        }
    }
}
