namespace App {
    /// <summary>
    /// Editor for settings that hold a file path (the file picker): the one App.Identity already has.
    /// </summary>
    internal class FilePathEditor : App.Identity.FilePathEditor {
    }
}
