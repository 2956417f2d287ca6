namespace AccessDataProvider {
    internal interface INameProvider {
        /// <summary>
        /// Names with a lookup by key.
        /// </summary>
        ResultList<string> GetNames();
        string GetName(string key);
    }
}
