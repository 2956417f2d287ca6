/*
 * Gives AlD's behavior a second Type, Join, by extending it with no members.
 */
namespace valritec
{
    class Join : AlD
    {
    }
}
