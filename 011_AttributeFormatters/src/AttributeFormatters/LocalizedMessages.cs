/*
 * Maps known English error messages to Japanese text and returns the original message whenever no
 * mapping applies. The constructor fills a LookupTable with English templates and their Japanese
 * counterparts. LocalizeMessage consults that table only when the culture equals Culture.Y. The
 * static Instance field creates one shared object, so the table is built once when the type is
 * initialized.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace AttributeFormatters
{
    /// <summary>
    /// Overrides LocalizeMessage from ErrorResourceBase. The private table is filled only in the
    /// constructor.
    /// </summary>
    internal class LocalizedMessages : ErrorResourceBase
    {
        /// <summary>
        /// Returns the input unchanged unless both checks pass: culture must equal Culture.Y, and
        /// the table's o call must return non-null. Any other culture gets message back as given
        /// without touching the table. A null culture throws NullReferenceException at the Equals
        /// call.
        /// </summary>
        public override string LocalizeMessage(string culture, string message)
        {
            string result = message;
            bool flag = culture.Equals(Culture.Y);
            if (flag)
            {
                string text = this.translations.o(message);
                // The flag variable is reused for the second check. A null from o leaves result
                // holding the original message.
                flag = (text != null);
                if (flag)
                {
                    result = text;
                }
            }
            return result;
        }

        protected internal LocalizedMessages() : base()
        {
            // The field initializer runs before this constructor body, so its null is overwritten
            // here and the table is never null after construction.
            this.translations = new LookupTable<string, string>();
            // Each V call is given an English template and its Japanese text. Both sides of every
            // pair carry the same {0} and {1} placeholders, so a caller that formats after
            // localizing fills them the same way in either language.
            this.translations.V("Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。");
            this.translations.V("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
            this.translations.V("Unable to find the table {0}.", "テーブル{0}が見つかりません。");
            this.translations.V("The Complex Type is invalid.", "複合型は無効です。");
            this.translations.V("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
            this.translations.V("Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。");
            this.translations.V("Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。");
            this.translations.V("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
            this.translations.V("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
            this.translations.V("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
            this.translations.V("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
            this.translations.V("The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。");
            this.translations.V("The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。");
            this.translations.V("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
            this.translations.V("Unrecognized response from the server.", "サーバーから認識できない応答がありました。");
            this.translations.V("The server did not return any tables.", "サーバーはテーブルを返しませんでした。");
            this.translations.V("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
            this.translations.V("The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。");
            this.translations.V("The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
        }

        /// <summary>
        /// Starts as null and is replaced in the constructor. Because it is private, only this
        /// class fills or reads it.
        /// </summary>
        private LookupTable<string, string> translations = null;
        /// <summary>
        /// Created by the static initializer, which runs the protected internal constructor once,
        /// so every caller shares this one instance and its table.
        /// </summary>
        public static LocalizedMessages Instance = new LocalizedMessages();
    }
}
