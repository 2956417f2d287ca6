/*
 * Gives Ann's behavior a second Type, MathAdd, by extending it with no members.
 */
namespace valritec
{
    class MathAdd : Ann
    {
    }
}
