/*
 * Supplies Japanese text for the provider's messages through one shared Instance. FormatMessage
 * and CreateError pass that instance, the English message and its arguments to Messages.
 * GetLocalizedMessage swaps in the Japanese text only for Messages.SupportedLanguage. The table is
 * keyed by the exact English text, so a message reaches Japanese only if it matches an entry
 * character for character, including spacing and placeholders.
 */
using System;

namespace DataProvider {
/**
  Stores information about localized <code>String</code> objects for error messages and other important descriptions.
  <p>
  Note: This class is intended only for interal use.
  </p>
*/
internal class LocalizedErrors : SettingsBase {
   /// <summary>
   /// The Japanese entries keep the same {0} and {1} placeholders as their keys, so args line up in
   /// either language.
   /// </summary>
   public static String FormatMessage(String s, params Object[] args) {
      return Messages.GetMessage(Instance, s, args);
   }

   /// <summary>
   /// Same as FormatMessage but also passes code, returning the DetailedException that
   /// Messages.CreateException builds.
   /// </summary>
   public static DetailedException CreateError(String code, String s, params Object[] args) {
      return Messages.CreateException(Instance, code, s, args);
   }

   public String GetLocalizedMessage(String language, String s) {
      // v starts as the English text. It is replaced only when the language matches and
      // StringUtil.vO does not flag the result of translations.j, so any other language or a
      // flagged result returns s unchanged.
      String v = s;
      if(language.Equals(Messages.SupportedLanguage)) {
         String translated = translations.j(s);
         if(!StringUtil.vO(translated)) {
            v = translated;
         }
      }
      return v;
   }

   /// <summary>
   /// FormatMessage and CreateError read this field on each call.
   /// </summary>
   public static LocalizedErrors Instance = new LocalizedErrors();

   /// <summary>
   /// Each pair passed to translations.I is an English message and its Japanese text. Keys split
   /// with + across lines match only as their concatenated text, spaces included.
   /// </summary>
   protected internal LocalizedErrors() {
      translations = new ConnectionProperties<string,string>();
      translations.I("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
      translations.I("No items found.", "項目が見つかりませんでした。");
      translations.I("You must input an equal number of AttributeDefinitions_AttributeName and " + 
            "AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
      translations.I("An equal number of inputs for each of the GlobalSecondaryIndexes must " + 
            "be specified.", "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
      translations.I("At least one primary key must be specified and no more than two can be specified. " + 
            "If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
      translations.I("An equal number of primary attribute names and key types must be " + 
            "specified.", "プライマリ属性名とキー型の同数を指定する必要があります。");
      translations.I("An equal number of inputs for each of the LocalSecondaryIndexes must " + 
            "be specified.", "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
      translations.I("The input value type of {0} is invalid. Only the value types " + 
            "of B, BS, S, SS, N, and NS are available.", "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
      translations.I("At least one attribute must be specified. A value and value " + 
            "type must be specified for each input attribute.", "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
      translations.I("A value and value type must be specified for each input " + 
            "ExclusiveStartKey.", "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
      translations.I("Both ReadCapacityUnits and WriteCapacityUnits must be " + 
            "specified in order to update Provisioned Throughput " + 
            "for the table.", "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
      translations.I("This operation is not supported for the GAE platform.", "この動作はGAEプラットフォームでサポートされていません。");
      translations.I("Invalid sort option", "無効なソートオプション。");
      translations.I("Sort option cannot be inverted", "ソートオプションを反転できません。");
      translations.I("The number of input parameter names (param_name) must match the number " +
            "of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
      translations.I("Unable to determine the name of the temporary table used to perform " + 
            "the batch operation.", "バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
      translations.I("An Access Key must be specified.", "アクセスキーを指定する必要があります。");
      translations.I("A Secret Key must be specified.", "シークレットキーを指定する必要があります。");
      translations.I("Invalid JSON input for the column {0}. Input the array " + 
            "in JSON format with no child elements.", "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
      translations.I("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
      translations.I("OR is not available: DynamoDB supports combining conditions " + 
            "with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
      translations.I("An array column must be filtered by the CONTAINS or " + 
            "BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
      translations.I("No tables found. Please check your connection " + 
            "settings.", "テーブルがありません。接続設定を確認してください。");
      translations.I("The conditions for an update must use the = or IS operator. " + 
            "More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
      // This entry's value repeats its English key, so it comes back unchanged in either language.
      translations.I("Unknown region [{0}], please select one of the following: [{1}].", "Unknown region [{0}], please select one of the following: [{1}].");
   }

   /// <summary>
   /// Maps English message to Japanese text and is filled only by the constructor.
   /// </summary>
   private ConnectionProperties<String,String> translations;
}

}
