namespace AccessDataProvider {
    internal interface INameResolver {
        /// <summary>
        /// Maps one name to another.
        /// </summary>
        string Resolve(string name);
    }
}
