/*
 * Forwards every output call to an inner channel, except that Submit first applies any pending
 * position by recording it, moving the inner channel there and flushing, before handing on the
 * packet.
 */
namespace App.Buffers {
  internal sealed class DeferredWriter : ChannelBase, IOutputChannel {
	public void SetCompression(bool enabled) {
	inner.SetCompression(enabled);
	
	}
	
	public void SetEncryption(bool enabled) {
	inner.SetEncryption(enabled);
	
	}
	
	public override void Reset() {
	base.Reset();
	inner.Reset();
	
	
	}
	
	public void Submit(Packet packet) {
	bool noPending = pendingPosition == 0L;
	// Zero means nothing is pending. For example, a pending 4096 is recorded, set on the inner
	// channel, flushed and cleared, so the next Submit skips this step.
	if (!noPending) {
	positionTracker.Record(pendingPosition);
	Journal.Record(pendingPosition);
	inner.SetPosition(pendingPosition);
	inner.Flush();
	pendingPosition = 0L;
	
	}
	inner.Submit(packet);
	
	
	}
	
	public void Write(byte[] buffer, int offset, int count) {
	inner.Write(buffer,offset,count);
	
	}
	
	public void WriteByte(int value) {
	inner.WriteByte(value);
	
	}
	
	public void SetBufferSize(int size) {
	inner.SetBufferSize(size);
	
	}
	
	public void Open() {
	inner.Open();
	
	}
	
	public void Close() {
	inner.Close();
	
	}
	
	public void SetName(string name) {
	inner.SetName(name);
	
	}
	
	public void SetPosition(long position) {
	inner.SetPosition(position);
	
	}
	

  }
	
}
