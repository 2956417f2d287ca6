namespace valritec
{
    #region getfilesize
    // Returns the size of the file represented by the attribute.
    internal class ARh : ARp
    {
    }
    #endregion
}
