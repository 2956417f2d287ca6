/*
 * Maps a name to a replacement string by comparing it, in order, with four strings built at
 * runtime; the first match returns its paired string, and an unmatched name goes to ResolveAlias.
 */
namespace Codec
{
    internal sealed partial class AlgorithmFactory
    {
        public static string[] Names;

        public static RegexPattern Cache;

        #region Methods

        /// <summary>
        /// Checks stop at the first match, so if two compared strings were equal, the earlier
        /// branch's result would win.
        /// </summary>
        public static string Decode(string b)
        {
            if (Validator.AreEqual<string, string>(b, MelmeTro.core.ConfigSetting.Ⴅ(2, 233226505, typeof(NodeWriter)), 1013, 909))
            {
                return CollectionVisitor.DecodeString(1539194230, 14, 7, 'Ë');
            }
            if (Validator.AreEqual<string, string>(b, BlockTransformer.DecodeString(208581547, null, 7, 6), 813, 853))
            {
                return ExceptionFactory.DecodeString(15, 1143080053, null, 6);
            }
            if (Validator.AreEqual<string, string>(b, CollectionVisitor.DecodeString(1539194078, 0, 3, '?'), 580, 572))
            {
                return MelmeTro.core.ConfigSetting.Ⴅ(3, 233226736, typeof(SecondaryCodec));
            }
            if (Validator.AreEqual<string, string>(b, BlockTransformer.DecodeString(208581553, null, 1, 5), 838, 830))
            {
                return BlockTransformer.DecodeString(208581214, null, 1, 0);
            }
            // Reached only when none of the four comparisons matched.
            return ResolveAlias(b);
        }
        #endregion
    }
}
