namespace QueryEngine
{
    /// <summary>
    /// <c>ReferencePair</c> は、参照と式の組を保持します。
    /// </summary>
    internal sealed class ReferencePair
    {
        /// <summary>
        /// <paramref name="join"/> と <paramref name="on"/> を参照する組を初期化します。
        /// </summary>
        public ReferencePair(RefHolder join, ExpressionBase on)
        {
            // Both values are stored as given and are never replaced afterwards.
            this.join = join;
            this.on = on;
            return;
        }

        /// <summary>
        /// 組の参照を取得します。
        /// </summary>
        public RefHolder GetFirst()
        {
            RefHolder join = this.join;
            return join;
        }

        /// <summary>
        /// 組の式を取得します。
        /// </summary>
        public ExpressionBase GetSecond()
        {
            ExpressionBase on = this.on;
            return on;
        }
        readonly RefHolder join;
        readonly ExpressionBase on;
    }
}
