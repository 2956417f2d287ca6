/*
 * Holds a table pairing English error messages with Japanese text, built once into the shared
 * instance t. f chooses between the original English text and its paired entry, depending on the
 * loc value it receives. The static helpers V and n pass that same instance to OV, so every caller
 * goes through the one table.
 */
using System;
using rxo200P;

namespace rxo200P
{
  /// <summary>
  /// Amazon Ops utility class has collection of helper functions which are
  /// useful to the integration.
  /// </summary>
  internal class WPZ : F
  {
    /// <summary>
    /// Pairs of English message and Japanese text. The English strings are what f hands to
    /// translations.F, so they must match the text used where errors are raised, such as the key
    /// messages thrown in WPd.
    /// </summary>
    private iii<String, String> translations;

    /// <summary>
    /// Every entry is loaded in this one pass, when the shared instance t is created.
    /// </summary>
    protected internal WPZ()
    {
      translations = new iii<String, String>();
      translations.d("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
      translations.d("No items found.", "項目が見つかりませんでした。");

      //DynamoDB errors
      translations.d(
          "You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.",
          "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。"
      );
      translations.d(
          "An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.",
          "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。"
      );
      translations.d(
          "At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.",
          "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。"
      );
      translations.d(
          "An equal number of primary attribute names and key types must be specified.",
          "プライマリ属性名とキー型の同数を指定する必要があります。"
      );
      translations.d(
          "An equal number of inputs for each of the LocalSecondaryIndexes must be specified.",
          "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。"
      );
      // The {0} placeholder appears in both languages, so the same arguments can fill whichever
      // text is chosen.
      translations.d(
          "The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", 
          "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。"
      );
      translations.d(
          "At least one attribute must be specified. A value and value type must be specified for each input attribute.",
          "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。"
      );
      translations.d(
          "A value and value type must be specified for each input ExclusiveStartKey.",
          "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。"
      );
      translations.d(
          "Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.",
          "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。"
      );
      translations.d(
          "This operation is not supported for the GAE platform.",
          "この動作はGAEプラットフォームでサポートされていません。"
      );
      translations.d(
          "Invalid sort option",
          "無効なソートオプション。"
      );
      translations.d(
          "Sort option cannot be inverted",
          "ソートオプションを反転できません。"
      );
      translations.d(
          "The number of input parameter names (param_name) must match the number of parameter values (param_value)",
          "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。"
      );
      translations.d(
          "Unable to determine the name of the temporary table used to perform the batch operation.",
          "バッチ操作の実行に使用する一時テーブルの名前を特定できません。"
      );
      // These two English keys are the exact texts WPd throws when no access or secret key is
      // found. The Japanese versions also mention connecting to DynamoDB, which the English text
      // does not.
      translations.d(
          "An Access Key must be specified.",
          "DynamoDBに接続するには、アクセスキーを指定する必要があります。"
      );
      translations.d(
          "A Secret Key must be specified.",
          "DynamoDBに接続するには、シークレットキーを指定する必要があります。"
      );
      translations.d(
          "Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.", 
          "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。"
      );
      translations.d("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
      translations.d("OR is not available: DynamoDB supports combining conditions with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
      translations.d("An array column must be filtered by the CONTAINS or BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
      translations.d("No tables found. Please check your connection settings.", "テーブルがありません。接続設定を確認してください。");
      translations.d("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");

      // Both sides of this pair are the same English text, so a localized lookup returns it
      // untranslated.
      translations.d("Unknown region [{0}], please select one of the following: [{1}].", "Unknown region [{0}], please select one of the following: [{1}].");
    }

    /// <summary>
    /// Generates the error message
    /// </summary>
    /// <param name="loc">Flag used to determine whether to localize the text or not</param>
    /// <param name="text">Original error message</param>
    /// <returns>Error message in the correct language</returns>
    public String f(String loc, String text)
    {
      // Starts as the input text, so any path that finds no usable entry returns the text
      // unchanged.
      String retVal = text;
        
      // Only a loc equal to OV.l triggers a lookup; any other value skips the table. Because
      // Equals is called on loc, loc must not be null.
      if(loc.Equals(OV.l))
      {
        String tempVal = translations.F(text);
        // The entry replaces the text only when LF.Sk(tempVal) is false. For example, with loc
        // equal to OV.l, "No items found." comes back as its Japanese entry.
        if (!LF.Sk(tempVal))
        {
          retVal = tempVal;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Retrieves the localized text for the specified message.
    /// </summary>
    /// <param name="text">Error message</param>
    /// <param name="args">Replaceable text in the error message (taken from the argument array index)</param>
    /// <returns>User-friendly error message</returns>
    public static String V(String text, params Object[] args)
    {
      // Hands OV the shared instance t together with the text and args; V itself does no
      // formatting.
      return OV.t(WPZ.t, text, args);
    }

    /// <summary>
    /// Creates the exception for the error message
    /// </summary>
    /// <param name="errCode">HTTP Error code</param>
    /// <param name="message">Error message</param>
    /// <param name="replaceValues">Replaceable text in the error message (taken from the argument array index)</param>
    public static HB n(String errCode, String message, params Object[] replaceValues)
    {
      // Builds the HB exception through OV using the same shared instance as V.
      return OV.J(WPZ.t, errCode, message, replaceValues);
    }

    /// <summary>
    /// Created by the static initializer. The constructor reads no static state, so building it
    /// during type initialization has no ordering dependency.
    /// </summary>
    public static WPZ t = new WPZ();
  }
}
