namespace App.Web {
    /// <summary>
    /// Editor of the Location setting, the schema folder (the folder picker), as App's FolderPathEditor.
    /// </summary>
    internal class SchemaPathEditor : FolderPathEditor {
    }
}
