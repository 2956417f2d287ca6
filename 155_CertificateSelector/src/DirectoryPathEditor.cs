namespace CertificateSelector {
    /// <summary>
    /// Editor for settings that hold a folder path (the folder picker), as App's one.
    /// </summary>
    internal class DirectoryPathEditor : App.FolderPathEditor {
    }
}
