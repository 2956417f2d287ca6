namespace Records
{
	/// <summary>
	/// The drop-down of a setting's AllowedValues choices, as App's ValueListConverter gives it.
	/// </summary>
	internal class ValueListConverter : App.ValueListConverter
	{
	}
}
