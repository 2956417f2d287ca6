/*
 * Translates the engine's English message templates into Japanese and builds localized errors. The
 * constructor fills a template table, qU swaps a template for its translation when the language
 * matches LfC.p, and i hands the shared instance e to LfC.s so that error texts can pass through
 * qU.
 */
using System;
using System.Web;

namespace melneLix
{
  internal sealed class LqT : xu
  {
    private LCx<string, string> translations = (LCx<string, string>) null;
    public static LqT e = new LqT();

    protected internal LqT()
    {
      this.translations = new LCx<string, string>();
      // Keys must match the unformatted templates exactly, placeholders included, because lookup
      // happens before the arguments are filled in.
      LCx<string, string> lcx = this.translations;
      lcx.E("The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。");
      lcx.E("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
      lcx.E("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
      lcx.E("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
      lcx.E("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
      lcx.E("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
      lcx.E("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
      lcx.E("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
    }

    /// <summary>
    /// Falls back to the given text when the language differs or the template has no entry. The
    /// language must not be null, since Equals is called on it.
    /// </summary>
    public string qU(string language, string text)
    {
      string result = text;
      if (language.Equals(LfC.p))
      {
        string translated = this.translations.f(text);
        if (translated != null)
          result = translated;
      }
      return result;
    }

    public static LTg i(string code, string format, params object[] args)
    {
      return LfC.s(LqT.e, code, format, args);
    }
  }
}
