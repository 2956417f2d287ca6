namespace App.Web {
    /// <summary>
    /// Editor of the Logfile setting, a file path (the file picker), as App's FilePathEditor.
    /// </summary>
    internal class LogFilePathEditor : FilePathEditor {
    }
}
