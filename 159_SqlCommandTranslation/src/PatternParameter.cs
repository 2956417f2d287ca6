/*
 * Applies a format pattern to a parameter's value. When a non-empty pattern is set and a string is
 * assigned to Value, the stored value becomes the pattern formatted with that string. The pattern
 * is then cleared.
 */
namespace SqlCommandTranslation
{
  using System.Data.CData.MongoDB;

  sealed class PatternParameter : MongoDBParameter
  {
    string valuePattern;
    public string GetValuePattern()
    {
      return valuePattern;
    }
    public void SetValuePattern(string arg)
    {
      valuePattern = arg;
    }

    public override object Value
    {
      get {
        return base.Value;
      }
      set {
        if (value != null && value is string && !string.IsNullOrEmpty(GetValuePattern()))
        {
          base.Value = string.Format(GetValuePattern(), value);
          // Clearing makes the pattern one-shot: with pattern "%{0}%", assigning "ab" stores
          // "%ab%", and assigning "cd" afterwards stores "cd" unchanged.
          this.SetValuePattern(null);
          return;
        }
        base.Value = value;
      }
    }

    public PatternParameter()
    {
    }
    public PatternParameter(string paramName, object paramValue)
      : base(paramName, paramValue)
    {
    }
    public override MongoDBParameter Clone()
    {
      var instance = new PatternParameter(this.ParameterName, this.Value);
      instance.DbType = this.DbType;
      instance.Direction = this.Direction;
      // As in MongoDBParameter.Clone: size, source column, nullability and source version too.
      if (instance.Size != this.Size)
      {
        instance.Size = this.Size;
      }
      instance.SourceColumn = this.SourceColumn;
      instance.IsNullable = this.IsNullable;
      instance.SourceColumnNullMapping = this.SourceColumnNullMapping;
      instance.SourceVersion = this.SourceVersion;
      // Copied after the value has already gone to the constructor, so the cloned value is not
      // formatted a second time.
      instance.SetValuePattern(GetValuePattern());
      return instance;
    }
  }
}
