namespace Records
{
	/// <summary>
	/// Editor of the Logfile setting, a file path (the file picker), as App's FilePathEditor.
	/// </summary>
	internal class LogfileEditor : App.FilePathEditor
	{
	}
}
