/*
 * Appends each byte array passed to Lg to one buffer, which GetBuffer returns. A PP thrown while
 * appending is logged at level 2 when a logger exists and is dropped otherwise. Lw and tq ignore
 * their input.
 */
namespace dbo230h
{
  internal sealed class CompressedChunkSink : KZR
  {
    private NC buffer;
    private Px logger = null;

    public CompressedChunkSink(Px logger)
    {
      buffer = new NC();
      this.logger = logger;
    }

    public NC GetBuffer()
    {
      return buffer;
    }

    public void Lg(byte[] data)
    {
      try
      {
        this.buffer.W(data);
      }
      catch (PP ex)
      {
        if (logger != null)
        {
          logger.wq(2, "CloudDataClient", aa.BY("Compress failed. Error: {0}", aa.KD(ex)));
        }
      }
    }

    public void Lw(byte[] data)
    { }

    public void tq(int code, string message)
    { }

  }

}
