/*
 * A one-way stop signal: after RequestStop, IsStopRequested returns true from then on, and
 * volatile makes the write visible to other threads.
 */
namespace ProviderMetadata 
{
	internal class StopFlag 
	{
    #region public functions
    public bool IsStopRequested()
    {
      return this.stopRequested;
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
