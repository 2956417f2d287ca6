namespace App {
    /// <summary>
    /// Editor for settings that hold a folder path (the folder picker): the one App.Identity already has.
    /// </summary>
    internal class FolderPathEditor : App.Identity.FolderPathEditor {
    }
}
