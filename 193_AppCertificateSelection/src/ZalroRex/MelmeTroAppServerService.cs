using System;
using System.ServiceProcess;
using bwo190x;

namespace ZalroRex
{
	/// <summary>
	/// The Windows service "EvdeFen APIServer": it runs the server in the service's process while
	/// the settings say to run as a service, and stops itself otherwise.
	/// </summary>
	internal sealed class MelmeTroAppServerService : ServiceBase
	{
		LocalWorker _worker;

		public MelmeTroAppServerService()
		{
			ServiceName = "EvdeFen APIServer";
		}

		protected override void OnStart(string[] args)
		{
			base.OnStart(args);
			if (!new XmlConfig().GetRunAsService())
			{
				Logger.Error("The server is not configured to run as a service.");
				Stop();
				return;
			}
			_worker = new LocalWorker();
			_worker.Started += OnWorkerStarted;
			_worker.Stopped += OnWorkerStopped;
			if (!_worker.Start())
			{
				Logger.Error(ServerOptionsForm.UIResource.LogStartFails());
				Stop();
			}
		}

		protected override void OnStop()
		{
			base.OnStop();
			if (_worker != null)
				_worker.Stop();
		}

		void OnWorkerStarted(object sender, EventArgs e)
		{
			Logger.Info(ServerOptionsForm.UIResource.PROMPT_WINSERVICE_STARTED);
		}

		void OnWorkerStopped(object sender, EventArgs e)
		{
			Logger.Info(ServerOptionsForm.UIResource.PROMPT_SERVER_STOPPED);
		}
	}
}
