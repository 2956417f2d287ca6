namespace AccessDataProvider {
    internal interface IModelProvider {
        /// <summary>
        /// Returns the cursor handle.
        /// </summary>
        ICursorHandle GetCursorHandle();
    }
}
