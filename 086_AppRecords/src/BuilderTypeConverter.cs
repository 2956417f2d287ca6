namespace App.Records {
    /// <summary>
    /// Orders the builder's settings in the property grid by its keyword list, as App's
    /// ConnectionStringBuilderConverter does.
    /// </summary>
    internal class BuilderTypeConverter : App.ConnectionStringBuilderConverter {
    }
}
