namespace App.Records
{
    /// <summary>
    /// What an operation sees of the provider while it runs: its inputs, the provider's services,
    /// and the output it pushes.
    /// </summary>
    internal interface IOperationContext
    {
        /// <summary>
        /// The service registered under the name, such as "file.service".
        /// </summary>
        object PO(string name);

        /// <summary>
        /// The value of the named input, or null.
        /// </summary>
        string Pe(string name);

        /// <summary>
        /// Resolves a path given as input against the provider's location.
        /// </summary>
        string Pa(string path);

        /// <summary>
        /// Sets a value of the output item being built.
        /// </summary>
        void cv(string name, string value);

        /// <summary>
        /// Pushes the output item being built, under an id and a title.
        /// </summary>
        void cx(string id, string title);
    }
}
