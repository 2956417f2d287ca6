namespace App.Failures
{
    /// <summary>
    /// 正規表現でタグ内の属性を検索する
    /// </summary>
    internal sealed class RegexMatcher
    {

        /// <summary>
        /// 属性を検索する正規表現
        /// </summary>
        private string pattern = "";
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pattern">
        /// タグ内の属性名および属性値を検索する正規表現
        /// 正規表現には属性名およびと属性値を以下のようにグループ化する
        /// 属性名要素名：attrname
        /// 属性値要素名：value
        /// </param>
        public RegexMatcher(string pattern) : this(pattern, 0) { }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pattern">タグ内の属性名および属性値を検索する正規表現</param>
        /// <param name="option">
        /// <para>正規表現オプション</para>
        /// <para>０：オプションを指定しない</para>
        /// <para>bit0 ：Singleline  ．が改行にもマッチする</para>
        /// <para>bit1 ：Multiline   行頭、行末とマッチする</para>
        /// <para>bit2 ：ignoreCase  大文字/小文字の区別をしない</para>
        /// </param>
        public RegexMatcher(string pattern, int option)
        {

            //正規表現オプション
            // bit0 ：Singleline  ．が改行にもマッチする
            // bit1 ：Multiline   行頭、行末とマッチする
            // bit2 ：ignoreCase  大文字/小文字の区別をしない
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Each bit is tested on its own and higher bits are ignored; for example 5 gives
            // Singleline and IgnoreCase, and 8 gives no option.
            if ((option & 1) == 1)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            if ((option & 2) == 2)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((option & 4) == 4)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Always added so that IgnoreCase compares letters the same way whatever the current
            // culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            this.pattern = pattern;

        }

        /// <summary>
        /// 検索を実行し、MatchSet2を返します
        /// </summary>
        /// <param name="input">
        /// <para>検索するタグを含む文字列</para>
        /// </param>
        /// <returns>MatchSet2オブジェクト</returns>
        public MatchSet2 Matches(string input)
        {
            // The pattern is parsed only here, so an invalid pattern throws ArgumentException on
            // the first search rather than in the constructor. A null input or pattern throws
            // ArgumentNullException.
            MatchSet2 tag_attrs = new MatchSet2(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return tag_attrs;
        }

    }
}
