/*
 * Declares a sealed, memberless tF subtype; QYJ.k checks dtd errors for it.
 */
namespace cjo240E
{
    internal sealed class QYb : tF
    {
    }
}
