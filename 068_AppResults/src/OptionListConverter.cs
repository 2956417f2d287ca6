namespace App.Results
{
    /// <summary>
    /// The drop-down of a setting's ValidValues choices, as App's ValueListConverter gives it.
    /// </summary>
    internal class OptionListConverter : ValueListConverter
    {
    }
}
