/*
 * Translates fixed English messages into Japanese and builds error objects from them. The
 * constructor fills a XOU map whose keys are English texts and whose values are Japanese texts. Tq
 * returns the mapped text only when the language equals XDp.X and the lookup is not null;
 * otherwise it returns the input unchanged. The static D passes the single instance v, the
 * language, the message and its arguments to XDp.o.
 */
using System;

namespace meltevik
{
    /// <summary>
    /// The only instance created here is the one held in the static field v.
    /// </summary>
    class Xpv : pp
    {
		/// <summary>
		/// Keys are the exact English texts, including placeholders such as {0} and {1}, so a
		/// lookup matches only the unformatted template.
		/// </summary>
		private XOU<string,string> translations = null;

		/// <summary>
		/// protected internal limits construction to the assembly or derived types; the static
		/// field v holds the one instance created here.
		/// </summary>
		protected internal Xpv()
		{
			translations = new XOU<string,string>();

			// Each H call pairs an English text with its Japanese counterpart. Placeholders like
			// {0} are kept in both, so formatting after translation still fills them.
			translations.H("Invalid parameter. Use the syntax paramname=value.",
				"無効なパラメーターです。構文paramname=valueを使用してください。");

			translations.H("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.",
				"メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
			translations.H("Unable to find the table {0}.",
				"テーブル{0}が見つかりません。");
			translations.H("The Complex Type is invalid.",
				"複合型は無効です。");
			translations.H("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943",
				"型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
			translations.H("Unable to determine the name of the temporary table used to perform the bulk operation.",
				"一括操作の実行に使用する一時テーブルの名前を特定できません。");
			translations.H("Unable to find a table that matches {0}.",
				"{0}と一致するテーブルが見つかりません。");
			translations.H("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.",
				"NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
			translations.H("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.",
				"{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
			translations.H("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.",
				"{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
			translations.H("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.",
				"要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
			translations.H("The function {0} has too many inputs. Input a maximum of {1} inputs.",
				"関数{0}の入力が多すぎます。入力は最大{1}個です。");
			translations.H("The function {0} is not a recognized OData function.",
				"関数{0}は、認められたOData関数ではありません。");
			translations.H("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.",
				"名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
			translations.H("Unrecognized response from the server.",
				"サーバーから認識できない応答がありました。");
			translations.H("The server did not return any tables.",
				"サーバーはテーブルを返しませんでした。");
			translations.H("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.",
				"OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
			translations.H("The OAuthAccessTokenURL must be specified.",
				"OAuthAccessTokenURLを指定する必要があります。");
			translations.H("The OAuthClientId and OAuthClientSecret values must be specified.",
				"OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
		}

		/// <summary>
		/// Never returns null for a non-null text, because _ret starts as text and is replaced only
		/// by a non-null lookup.
		/// </summary>
		public string Tq(string language, string text)
		{
			string _ret = text;
			string translated;

			// If language is null, the Equals call throws. Any other value not equal to XDp.X
			// returns text unchanged.
			if(language.Equals(XDp.X))
			{
				// For example, the text "Unable to find the table {0}." is a key and yields its
				// Japanese line. Text with no entry leaves _ret as the original.
				translated = translations.O(text);
				if(translated != null)
					_ret = translated;
			}


			return _ret;
		}


		/// <summary>
		/// D adds nothing of its own; it forwards to XDp.o with v as the first argument, followed
		/// by the language, message and args.
		/// </summary>
		public static XHz D(string language, string message, params object[] args)
        {
            return XDp.o(v, language, message, args);
        }


		/// <summary>
		/// The static initializer runs the constructor before D first reads v, so the table is
		/// already filled when D uses it.
		/// </summary>
		public static Xpv v = new Xpv();
    }

}
