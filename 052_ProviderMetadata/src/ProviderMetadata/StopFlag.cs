namespace ProviderMetadata 
{
	internal class StopFlag 
	{
    #region public functions
    public bool IsStopRequested()
    {
      bool requested = this.stopRequested;
      return requested;
    }
    public void RequestStop()
    {
      this.stopRequested = true;
    }
    #endregion
    #region private variables
    private volatile bool stopRequested = false;
    #endregion
  }
}
