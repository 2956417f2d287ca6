/*
 * eP takes an object, and eQ is overloaded for an object or a JQl of object, returning a bool.
 */
namespace rxo220u
{
    internal interface cpZ
    {
        void eP(object input);
        bool eQ(object input);
        bool eQ(JQl<object> input);

    }
}
