#pragma warning disable 1591, 1573, 0162, 0219


namespace XmlDataProvider
{
  /// <summary>
  /// Class for storing information about a column.
  /// \liScope Private
  /// \nosubgrouping
  /// </summary>
  internal sealed class XmlColumnInfo
  {
    /// <summary>
    /// All strings start empty and not null, so emitting a column never touches a null field.
    /// </summary>
    internal string Name = "";    //the column name in the database.
    internal string DataType = "";    //the native type in the database.
    internal bool IsReadOnly = false; //When TRUE, the column is not used to update.
    internal bool IsKey = false; //When TRUE, the column acts as a key to retrieve data.
    internal string XPath = "";    //The XPath expression required to return data for the columns.
    internal string ValueFormat = "";    //Simple string that states a valueFormat.
    /// <summary>
    /// This value is written only in generated mode; compatibility mode leaves it out.
    /// </summary>
    internal string References = "";    //This references columns in the table using foreign keys.
  }
}
