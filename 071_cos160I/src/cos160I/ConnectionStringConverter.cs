namespace cos160I {
    /// <summary>
    /// Orders the builder's settings in the property grid by its keyword list, as App's
    /// ConnectionStringBuilderConverter does.
    /// </summary>
    internal class ConnectionStringConverter : App.ConnectionStringBuilderConverter {
    }
}
