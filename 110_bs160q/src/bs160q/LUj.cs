namespace bs160q {
#region Using Directives
#endregion
    /// <summary>
    /// Returns the directory name from the path represented by the attribute value - the same as rss:attr | dirname().
    /// </summary>
    internal class LUj : LUS {
    }
}
