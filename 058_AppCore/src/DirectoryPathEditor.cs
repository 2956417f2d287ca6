namespace App {
    /// <summary>
    /// Editor for settings that hold a directory path (the folder picker): the one App.Identity already has.
    /// </summary>
    internal class DirectoryPathEditor : App.Identity.FolderPathEditor {
    }
}
