using System;
using System.ServiceProcess;

namespace ZalroRex
{
	/// <summary>
	/// Starts and stops the server installed as the Windows service "EvdeFen APIServer".
	/// </summary>
	internal sealed class ServiceWorker : IConnectionStatus
	{
		const string SERVICE_NAME = "EvdeFen APIServer";

		public event EventHandler<EventArgs> Started;

		public event EventHandler<EventArgs> Stopped;

		public bool IsRunning
		{
			get
			{
				using (ServiceController service = new ServiceController(SERVICE_NAME))
					return service.Status == ServiceControllerStatus.Running;
			}
		}

		public bool Start()
		{
			using (ServiceController service = new ServiceController(SERVICE_NAME))
			{
				if (service.Status != ServiceControllerStatus.Running)
				{
					service.Start();
					service.WaitForStatus(ServiceControllerStatus.Running);
				}
			}
			if (Started != null)
				Started(this, EventArgs.Empty);
			return true;
		}

		public bool Stop()
		{
			using (ServiceController service = new ServiceController(SERVICE_NAME))
			{
				if (service.Status != ServiceControllerStatus.Stopped)
				{
					service.Stop();
					service.WaitForStatus(ServiceControllerStatus.Stopped);
				}
			}
			if (Stopped != null)
				Stopped(this, EventArgs.Empty);
			return true;
		}
	}
}
