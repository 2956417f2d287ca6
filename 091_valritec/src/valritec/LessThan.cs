/*
 * Compares like IsLess under a second Type, since LessThan adds no members.
 */
namespace valritec
{
    class LessThan : IsLess
    {
    }
}
