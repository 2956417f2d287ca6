/*
 * A member-less class whose private constructor prevents creating it from outside.
 */
namespace obrelio
{
    internal class qNo {
        private qNo () {
        }	
    }
}
