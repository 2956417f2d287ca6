/*
 * Holds fixed arrays of JSON Schema keyword names, one with the root-key aliases and one with the
 * attribute keywords.
 */
namespace Archiving
{
  internal class SchemaKeywords
  {
    public SchemaKeywords() { }

    #region Variables

    /// <summary>
    /// Same root aliases that GetTokenType maps to 0.
    /// </summary>
    static string[] seqidstab = new string[] { "$jsonSchema", "schema", "jsonSchema", "root" };
    static string[] attribstab = new string[] { "maximum", "minimum", "exclusiveMaximum", "exclusiveMinimum", "multipleOf", "maxLength",
                                                "minLength", "pattern", "format", "maxItems", "minItems", "uniqueItems", "maxProperties",
                                                "minProperties", "$comment", "additionalProperties", "unevaluatedItems" };
    #endregion
  }
}
