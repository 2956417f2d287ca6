namespace esp220t
{
internal class StopFlag
{
  public void Y ()
  {
    this.stopped = true;
    return;
  }

  public StopFlag ()
  {
    return;
  }

  private volatile bool stopped = false;
}
}
