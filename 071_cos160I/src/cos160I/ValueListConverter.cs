namespace cos160I {
    /// <summary>
    /// The drop-down of a setting's value-list choices, as App's ValueListConverter gives it.
    /// </summary>
    internal class ValueListConverter : App.ValueListConverter {
    }
}
