/*
 * Keeps one shared catalogue that maps English error texts to Japanese ones, and builds error
 * objects around it. The constructor fills the table once, when the static instance f is created.
 * h looks a message up by its exact English text. U hands that same instance to nW.u along with
 * the code, text and arguments. dAg and dAm pass their English strings to U verbatim, so a key
 * here must match the caller's text character for character before it can be translated.
 */
using System;

namespace dds200F  
{
    class dAZ : f
    {

        /// <summary>
        /// Shared instance built at type initialisation. U always passes this one, so every error
        /// it builds refers to the single table filled below.
        /// </summary>
        public static dAZ f = new dAZ();

        private jKi<string, string> translations = null;

        /// <summary>
        /// protected internal limits construction to this assembly and to subclasses. The static f
        /// is the only instance created in this file.
        /// </summary>
        protected internal dAZ() : base()
        {
            translations = new jKi<string, string>();

            translations.H("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
            translations.H("No items found.", "項目が見つかりませんでした。");
			translations.H("You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
			translations.H("An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.","各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			translations.H("At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.","1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
			translations.H("An equal number of primary attribute names and key types must be specified.","プライマリ属性名とキー型の同数を指定する必要があります。");
			translations.H("An equal number of inputs for each of the LocalSecondaryIndexes must be specified.","各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			// The Japanese text keeps the {0} placeholder, as does the column {0} entry below, so
			// either text has a slot for the same argument.
			translations.H("The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.","入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
			translations.H("At least one attribute must be specified. A value and value type must be specified for each input attribute.","1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
			translations.H("A value and value type must be specified for each input ExclusiveStartKey.","入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
			translations.H("Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.","テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
			translations.H("This operation is not supported for the GAE platform.","この動作はGAEプラットフォームでサポートされていません。");
			translations.H("Invalid sort option", "無効なソートオプション。");
			translations.H("Sort option cannot be inverted", "ソートオプションを反転できません。");
			translations.H("The number of input parameter names (param_name) must match the number of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
			translations.H("Unable to determine the name of the temporary table used to perform the batch operation.","バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
		    translations.H("An Access Key must be specified to connect to DynamoDB.","DynamoDBに接続するには、アクセスキーを指定する必要があります。");
			translations.H("A Secret Key must be specified to connect to DynamoDB.","DynamoDBに接続するには、シークレットキーを指定する必要があります。");	
			translations.H("Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.","列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
			translations.H("Multiple values returned for a single-value column.","単一値の列に対して複数の値が返されました。");
			translations.H("OR is not available: DynamoDB supports combining conditions with only the AND operator.","OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
			translations.H("An array column must be filtered by the CONTAINS or BETWEEN keyword.","配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
			translations.H("No tables found. Please check your connection settings.","テーブルがありません。接続設定を確認してください。");
			translations.H("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.","更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
		}

		/// <summary>
		/// Returns the translated error message for the given language, or the original message if none is known.
		/// </summary>
		/// <param name="language">The language of the message</param>
		/// <param name="message">The original message</param>
		/// <returns>The message to show.</returns>
        public string h(string language, string message)
        {
            // Starts from the original text and replaces it only when language equals nW.N and
            // nb.bF is false for the result of translations.O. A null language throws on Equals.
            string str = message;
            if (language.Equals(nW.N))
            {
                String translated = translations.O(message);
                if (!nb.bF(translated))
                {
                    str = translated;
                }
            }
            return str;
        }

        public static xq U(string code, string message, params object[] args)
        {
            // Passes the shared f rather than a new instance, so nW.u receives the object whose
            // table was filled in the constructor. args are forwarded unchanged for any {0}
            // placeholder.
            xq error = nW.u(f, code, message, args);
            return error;
        }
    }
}
