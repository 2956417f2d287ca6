/*
 * Interface with a single parameterless method that returns a long.
 */
namespace fn200a
{
    internal interface BBS
    {
        long ju();
    }
}
