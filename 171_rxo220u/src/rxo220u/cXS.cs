namespace rxo220u
{
    /// <summary>
    /// The visitor passes itself in, so yL can recurse into child nodes.
    /// </summary>
    internal interface cXS<cXW, cXA>
    {
        cXW yL(cQG<cXA> visitor, cXA node);
    }
}
