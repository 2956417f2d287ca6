/*
 * Supplies Japanese text for a fixed set of English error messages through one shared instance, h,
 * created by the static constructor. j and D pass h to BQ to format a message or build an OW
 * error.
 */
namespace belmelia
{
    using System;
    using System.Resources;

    internal class QzQ : U
    {
        public static QzQ h;

        private vJd<string, string> translations = null;

        protected internal QzQ()
        {
            // Keys are the English templates exactly as written, with placeholders such as {0} and
            // {1} included. Each translation keeps the same placeholders, so arguments can still
            // be substituted into the translated text.
            this.translations = new vJd<string, string>();
            this.translations.k("Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。");
            this.translations.k("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
            this.translations.k("Unable to find the table {0}.", "テーブル{0}が見つかりません。");
            this.translations.k("The Complex Type is invalid.", "複合型は無効です。");
            this.translations.k("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
            this.translations.k("Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。");
            this.translations.k("Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。");
            this.translations.k("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
            this.translations.k("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
            this.translations.k("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
            this.translations.k("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
            this.translations.k("The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。");
            this.translations.k("The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。");
            this.translations.k("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
            this.translations.k("Unrecognized response from the server.", "サーバーから認識できない応答がありました。");
            this.translations.k("The server did not return any tables.", "サーバーはテーブルを返しませんでした。");
            this.translations.k("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
            this.translations.k("The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。");
            this.translations.k("The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
        }

        /// <summary>
        /// Returns the translation only when language equals BQ.H and the table has non-empty text
        /// for this exact message; otherwise the input comes back unchanged. For example, with
        /// BQ.H, "Unable to find the table {0}." yields its Japanese entry. A message that differs
        /// by a single character, such as a missing final period, is returned as given.
        /// </summary>
        public string C(string language, string text)
        {
            string result = text;
            string translated;
            if (language.Equals(BQ.H))
            {
                translated = this.translations.b(text);
                if (!rH.Le(translated))
                {
                    result = translated;
                }
            }
            return result;
        }

        public static string j(string message, params object[] args)
        {
            string formatted = BQ.s(belmelia.QzQ.h, message, args);
            return formatted;
        }

        public static OW D(string code, string message, params object[] args)
        {
            OW error = BQ.y(belmelia.QzQ.h, code, message, args);
            return error;
        }

        /// <summary>
        /// The static constructor runs before any static member is used, so h already exists
        /// whenever j or D passes it to BQ.
        /// </summary>
        static QzQ()
        {
            belmelia.QzQ.h = new belmelia.QzQ();
        }
    }
}
