using System;

namespace ZalroRex
{
	/// <summary>
	/// The server the window starts and stops: in this process (LocalWorker) or as the Windows
	/// service (ServiceWorker). Start and Stop return whether they succeeded.
	/// </summary>
	internal interface IConnectionStatus
	{
		event EventHandler<EventArgs> Started;

		event EventHandler<EventArgs> Stopped;

		bool IsRunning { get; }

		bool Start();

		bool Stop();
	}
}
