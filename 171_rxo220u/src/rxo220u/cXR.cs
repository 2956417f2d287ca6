/*
 * Comparer of cXf that also exposes JI, which returns a cVZ.
 */
namespace rxo220u
{
    using System.Collections;
    using System.Collections.Generic;

    internal interface cXR : IComparer<cXf>
    {
        cVZ JI();

    }
}
