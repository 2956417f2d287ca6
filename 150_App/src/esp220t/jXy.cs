namespace esp220t
{
internal class jXy
{
  public void Y ()
  {
    this.stopped = true;
    return;
  }

  public jXy ()
  {
    return;
  }

  private volatile bool stopped = false;
}
}
