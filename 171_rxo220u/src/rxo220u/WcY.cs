/*
 * Single method ta taking an object and returning a bool.
 */
namespace rxo220u
{
    internal interface WcY
    {
        bool ta(object input);

    }
}
