namespace rxo220u
{
    /// <summary>
    /// Generic visitor host: vI accepts a cXS whose node type must match cQu.
    /// </summary>
    internal interface cQG<cQu>
    {
        void vI<j>(cXS<j, cQu> input);
        cQG<cQu> kQ();
    }
}
