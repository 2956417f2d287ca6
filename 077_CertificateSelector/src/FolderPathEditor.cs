namespace CertificateSelector {
  /// <summary>
  /// Editor for settings that hold a folder path (the folder picker), as DirectoryPathEditor.
  /// </summary>
  internal class FolderPathEditor : DirectoryPathEditor {
  }
}
