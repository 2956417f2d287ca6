/*
 * Supplies localized error text for this provider. The constructor pairs each English message with
 * a Japanese rendering, and Localize returns the Japanese text when the language equals
 * ErrorFactory.ccy and a pair exists. CreateError builds errors through ErrorFactory.r using the
 * shared Instance. Messages that have no pair come back unchanged from Localize.
 */
using System;
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class DynamoDbMessages : LocalizedMessageBase {
        /// <summary>
        /// Keyed by the exact English text, so a message must match character for character to be
        /// found. For example, "Invalid sort option" has no final period, while most keys do.
        /// </summary>
        private LookupTable<string, string> translations = null;

        protected internal DynamoDbMessages() {
            translations = new LookupTable<string, string>();
            // Keys that contain placeholders such as {0} keep the same placeholder in the Japanese
            // text, so one argument list fits either language.
            translations.V("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
            translations.V("No items found.", "項目が見つかりませんでした。");
            translations.V("You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
            translations.V("An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.", "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
            translations.V("At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
            translations.V("An equal number of primary attribute names and key types must be specified.", "プライマリ属性名とキー型の同数を指定する必要があります。");
            translations.V("An equal number of inputs for each of the LocalSecondaryIndexes must be specified.", "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
            translations.V("The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
            translations.V("At least one attribute must be specified. A value and value type must be specified for each input attribute.", "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
            translations.V("A value and value type must be specified for each input ExclusiveStartKey.", "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
            translations.V("Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.", "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
            translations.V("This operation is not supported for the GAE platform.", "この動作はGAEプラットフォームでサポートされていません。");
            translations.V("Invalid sort option", "無効なソートオプション。");
            translations.V("Sort option cannot be inverted", "ソートオプションを反転できません。");
            translations.V("The number of input parameter names (param_name) must match the number of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
            translations.V("Unable to determine the name of the temporary table used to perform the batch operation.", "バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
            translations.V("An Access Key must be specified to connect to DynamoDB.", "DynamoDBに接続するには、アクセスキーを指定する必要があります。");
            translations.V("A Secret Key must be specified to connect to DynamoDB.", "DynamoDBに接続するには、シークレットキーを指定する必要があります。");
            translations.V("Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.", "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
            translations.V("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
            translations.V("OR is not available: DynamoDB supports combining conditions with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
            translations.V("An array column must be filtered by the CONTAINS or BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
            translations.V("No tables found. Please check your connection settings.", "テーブルがありません。接続設定を確認してください。");
            translations.V("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
        }

        /// <summary>
        /// Returns message itself unless language equals ErrorFactory.ccy and translations.g gives
        /// non-null text for it. Example: "The ID must be specified to delete a row in Amazon
        /// Simple DB." has no pair here, so it is returned in English. language must not be null,
        /// because Equals is called on it.
        /// </summary>
        public string Localize(string language, string message) {
            string result = message;
            if (language.Equals(ErrorFactory.ccy)) {
                string translated = translations.g(message);
                if (translated != null) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the shared Instance, category, message and args to ErrorFactory.r and returns the
        /// result; the operations throw what it returns.
        /// </summary>
        public static OperationError CreateError(string category, string message, params object[] args) {
            OperationError error = ErrorFactory.r(Instance, category, message, args);
            return error;
        }

        /// <summary>
        /// A static initializer, so the table is built once when the class is first used, and every
        /// CreateError call shares it.
        /// </summary>
        public static DynamoDbMessages Instance = new DynamoDbMessages();
    }
}
