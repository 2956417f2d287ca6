namespace cos160I {
    /// <summary>
    /// Editor for settings that hold a folder path (the folder picker), as App's one.
    /// </summary>
    internal class FolderPathEditor : App.FolderPathEditor {
    }
}
