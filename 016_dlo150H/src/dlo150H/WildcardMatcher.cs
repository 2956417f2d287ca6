/*
 * Matches text against a pattern where '*' spans any run, '?' any one character, and '<...>' one
 * character from a set with optional ranges such as a-z; any other character must match exactly.
 * Match steps two positions forward together and recurses only at '*', trying the rest of the
 * pattern at each later text position.
 */
namespace dlo150H {
	internal class WildcardMatcher {
		internal static char NotChar = '^';
		internal static char SetStart = '<';
		internal static char SetEnd = '>';

		/// <summary>
		/// 指定された文字列が、一致条件と一致するかどうかを調べます。大文字と小文字は区別しません。
		/// 
		/// text - 文字列
		/// pattern - 一致条件
		/// </summary>
		/// <param name="text"></param>
		/// <param name="pattern"></param>
		/// <returns>true - 一致する / false - 一致しない</returns>
		public static bool MatchIgnoreCase(string text, string pattern) {
			// ToLower uses the current culture.
			return Match(text.ToLower(),pattern.ToLower());
		}

		/// <summary>
		/// 指定された文字列が、一致条件と一致するかどうかを調べます。
		/// 
		/// text - 文字列
		/// pattern - 一致条件
		/// </summary>
		/// <param name="text"></param>
		/// <param name="pattern"></param>
		/// <returns>true - 一致する / false - 一致しない</returns>
		public static bool Match(string text, string pattern) {
			char rangeEnd;
			int patternPos = 0;
			int textPos = 0;

			while(true) {
				// 条件式が終了した場合
				if(pattern.Length==patternPos) {
					// 対象文字列も終了した場合
					return (text.Length==textPos)?true:false;
				}

				// 対象文字列だけ終了した場合
				if(text.Length==textPos && pattern[patternPos]!='*') {
					// Only '*' can match once the text is used up, and this check also keeps
					// text[textPos] in range for the branches below.
					return false;
				}

				// ワイルドカードの場合
				if(pattern[patternPos]=='*') {
					patternPos++;

					// 条件式の最後がワイルドカードなら即一致
					if(pattern.Length==patternPos) {
						return true;
					}

					// For "a*c" against "abbc", the rest "c" is tried on "bbc", "bc", then "c",
					// which matches.
					while(true) {
						// 対象文字列の現在から一致させる
						if(Match(text.Substring(textPos),pattern.Substring(patternPos))) {
							return true;
						}

						// 対象文字列が終わりまで来たら、終了
						if(text.Length==textPos) {
							return false;
						}

						textPos++;
					}
				}
				// 単一文字列置き換えの場合
				else if(pattern[patternPos]=='?') {
					patternPos++;
					textPos++;
				}
				// 文字列セットの場合
				else if(pattern[patternPos]==SetStart) {
					patternPos++;

				 	while(true) {
				 		// 文字列セット内に一致する文字がない、またはセットが閉じない
				 		if(pattern.Length==patternPos || pattern[patternPos]==SetEnd) {
				 			// A set with no matching member, or one that is never closed, fails
				 			// the whole match.
				 			return false;
						}

						// 一致した文字があった
				 		if(pattern[patternPos]==text[textPos]) {
							break;
						}

						// '-' を使った範囲の場合
						if(patternPos+1<pattern.Length && pattern[patternPos+1]=='-') {
							// 終了文字がなければAbort
							if(pattern.Length<=patternPos+2) {
								return false;
							}

							rangeEnd = pattern[patternPos+2];
							// Ranges are accepted in either order, so "z-a" matches like "a-z".
							if((pattern[patternPos]<=text[textPos] && rangeEnd>=text[textPos]) ||
								(pattern[patternPos]>=text[textPos] && rangeEnd<=text[textPos])) {
								break;
							}

							// Skips the '-' and the end character so the next set member is
							// checked.
							patternPos += 2;
						}

						patternPos++;
					}

					// 文字列セットの終わりまで読み飛ばす
					while(true) {
						// セットが閉じないまま条件式が終了した場合
						if(pattern.Length==patternPos) {
						    // Steps back so the increment below leaves patternPos exactly at the
						    // pattern end.
						    patternPos--;
							break;
						}
						if(pattern[patternPos]==SetEnd) {
							break;
						}
						patternPos++;
					}

					// 条件式と対象文字列を進める
					patternPos++;
					textPos++;
				}
				// 一致文字が違っている場合
				else if(pattern[patternPos]!=text[textPos]) {
					return false;
				}
				else {
					// 次の文字を比較する
					patternPos++;
					textPos++;
				}
			}
		}
	}
}
