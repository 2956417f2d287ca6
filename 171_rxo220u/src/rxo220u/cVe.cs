namespace rxo220u
{
    /// <summary>
    /// Fixes IKeyedCollection to cdf keys and cVf values; HZ and vv mirror HB and re with those concrete types.
    /// </summary>
    internal interface cVe : IKeyedCollection<cdf, cVf>
    {
        void HZ(cdf dict, cVf input2);
        cVf vv(cdf dict);
        bool My();
        void vu(JQl<cdf> input);
    }
}
