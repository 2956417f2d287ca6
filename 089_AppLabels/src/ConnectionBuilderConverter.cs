namespace App.Labels
{
	/// <summary>
	/// Orders the builder's settings in the property grid by its keyword list, as App's
	/// ConnectionStringBuilderConverter does.
	/// </summary>
	internal class ConnectionBuilderConverter : App.ConnectionStringBuilderConverter
	{
	}
}
