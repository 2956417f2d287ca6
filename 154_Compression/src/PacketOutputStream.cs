/*
 * Output stream adapter that passes written byte arrays to an optional TextBuffer and does nothing
 * while no target is set.
 */
namespace Compression
{
  internal sealed class PacketOutputStream : OutputStreamBase
  {
    internal TextBuffer Target;

    public PacketOutputStream(object owner, object options) : base(owner, options)
    {
      Target = null;
    }

    public void SetTarget(TextBuffer target)
    {
      Target = target;
      ((IProgressSink)this).j(Target != null);
    }

    public void Close()
    {
      qCY();
      // The target is cleared after qCY, so later writes are ignored.
      SetTarget(null);
    }

    protected internal override void WriteBytes(byte[] data, string name, long position, int count)
    {
      if (Target != null)
      {
        Target.T(data);
      }
    }
  }
}
