namespace valritec
{
    #region indexoflike
    // Returns the lowest zero-based index at which the substring is found in the attribute value or -1 if it is not found.
    internal class ARc : ARk
    {
    }
    #endregion
}
