/*
 * Forwards channel calls to Inner and adds its own steps only in Release, which runs base cleanup
 * first, and ReleaseHandle, which tears down any held handle first.
 */
namespace App.ConnectionMetadata
{
	internal sealed class ChannelProxy : BaseChannel, IChannel
	{
		public void SetActive(bool a)
		{
			Inner.SetActive(a);
		}
		public void SetVisible(bool a)
		{
			Inner.SetVisible(a);
		}
		public override void Release()
		{
			base.Release();
			Inner.Release();
		}
		public void ReleaseHandle(Message a)
		{
			// A zero Handle means none is held, so only the inner ReleaseHandle runs.
			bool flag = Handle != 0L;
			if (flag)
			{
				Registry.Unregister(Handle);
				this.Buffers.Free(Handle);
				Inner.SetPosition(Handle);
				Inner.Reset();
				// Clearing Handle makes a repeated call skip the unregister and free steps.
				Handle = 0L;
			}
			Inner.ReleaseHandle(a);
		}
		public void WriteBuffer(byte[] a, int b, int n)
		{
			Inner.WriteBuffer(a, b, n);
		}
		public void SetPriority(int a)
		{
			Inner.SetPriority(a);
		}
		public void SetLevel(int a)
		{
			Inner.SetLevel(a);
		}
		public void Start()
		{
			Inner.Start();
		}
		public void Stop()
		{
			Inner.Stop();
		}
		public void SetName(string a)
		{
			Inner.SetName(a);
		}
		public void SetPosition(long a)
		{
			Inner.SetPosition(a);
		}
	}
}
