namespace App.Records
{
    /// <summary>
    /// A set of named text values: an operation's inputs, or one row of its output.
    /// </summary>
    internal interface IParameterBag
    {
        /// <summary>
        /// The value of the name, or null.
        /// </summary>
        string jL(string name);

        /// <summary>
        /// Sets the value of the name.
        /// </summary>
        void cg(string name, string value);

        /// <summary>
        /// The names that hold a value.
        /// </summary>
        string[] Ph();
    }
}
