/*
 * Three parameterless members, each returning an object.
 */
namespace rxo220u
{
    internal interface WhW
    {
        object X();
        object m();
        object n();

    }
}
