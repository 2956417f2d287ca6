namespace Records
{
	/// <summary>
	/// Editor of the Location setting, a folder path (the folder picker), as App's FolderPathEditor.
	/// </summary>
	internal class LocationEditor : App.FolderPathEditor
	{
	}
}
