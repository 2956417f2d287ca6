namespace cos160I {
    /// <summary>
    /// Editor for settings that hold a file path (the file picker), as App's one.
    /// </summary>
    internal class FilePathEditor : App.FilePathEditor {
    }
}
