/*
 * Starts and stops a Windows service through ServiceBootstrapper and tells listeners when the
 * change has finished by polling the service status on a 100 ms timer. IsReadOnly (and IsVisible,
 * which forwards to it) asks for Running, and IsActive asks for Stopped. Each records the wanted
 * status and a start time, then starts the timer. OnTimerElapsed raises the state-changed handlers
 * when the service reaches Running, or the closing handlers when it reaches Stopped, then stops
 * polling. If neither happens within 10 seconds, it stops the timer and raises the other event
 * instead.
 */
using System;
using System.ServiceProcess;
using System.Timers;

namespace Ciphers
{
	internal sealed class ServiceWatcher : IChangeNotifier
	{
		/// <summary>
		/// Poll limit in milliseconds, measured from monitor.lastChecked.
		/// </summary>
		private const double TimeoutMilliseconds = 10000d;

		/// <summary>
		/// Status the timer waits for. The timer callback compares each poll against this value.
		/// </summary>
		private ServiceControllerStatus requestedStatus;
		private EventHandler<EventArgs> stateChanged;
		/// <summary>
		/// Shared with the timer callback: the last seen status, the poll start time, the timer and
		/// the closing handlers.
		/// </summary>
		private StreamDecoder.ServiceMonitor monitor;

		public ServiceWatcher()
		{
			monitor = new StreamDecoder.ServiceMonitor();
			monitor.pollTimer = new Timer(100d);
			monitor.pollTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
		}

		public void AddStateChanged(EventHandler<EventArgs> handler)
		{
			stateChanged += handler;
		}

		public void RemoveStateChanged(EventHandler<EventArgs> handler)
		{
			stateChanged -= handler;
		}

		public void AddClosing(EventHandler<EventArgs> handler)
		{
			monitor.statusChanged += handler;
		}

		public void RemoveClosing(EventHandler<EventArgs> handler)
		{
			monitor.statusChanged -= handler;
		}

		public bool IsBusy()
		{
			return ServiceBootstrapper.GetServiceStatus() == ServiceControllerStatus.Running;
		}

		public bool IsReadOnly()
		{
			try
			{
				CipherTransform.WriteLog(ConfigWriter.DecodeString(1221374080, 2L, 4), '\u02E1', 692);
				requestedStatus = ServiceControllerStatus.Running;
				// Records the status before starting, so that the timer only reacts once the
				// status differs from it. IsActive does not set this and keeps the last recorded
				// value.
				monitor.serviceStatus = ServiceBootstrapper.GetServiceStatus();
				ServiceBootstrapper.StartService();
				monitor.lastChecked = DateTime.Now;
				monitor.pollTimer.Start();
				return true;
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported as false. The inner exception is preferred
				// when one is present.
				TraceSink.ErrorLogger.h(EncodedRecord.DecodeString(null, 2130591411, 3, 5), ex.InnerException ?? ex);
				return false;
			}
		}

		public bool IsVisible()
		{
			return IsReadOnly();
		}

		public bool IsActive()
		{
			try
			{
				requestedStatus = ServiceControllerStatus.Stopped;
				monitor.lastChecked = DateTime.Now;
				monitor.pollTimer.Start();
				ServiceBootstrapper.StopService();
				return true;
			}
			catch (Exception ex)
			{
				TraceSink.ErrorLogger.h(SecureBlobLoader.DecodeString(1, 1889560141, '\u0090'), ex.InnerException ?? ex);
				return false;
			}
		}

		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			ServiceControllerStatus status = ServiceBootstrapper.GetServiceStatus();
			// A status counts only when it is both new and the requested one. For example, if
			// Running was requested and Stopped was recorded, a StartPending poll falls through to
			// the timeout check, and a Running poll raises the handlers.
			if (status != monitor.serviceStatus && status == requestedStatus)
			{
				monitor.serviceStatus = status;
				if (monitor.serviceStatus == ServiceControllerStatus.Running)
				{
					if (stateChanged != null)
					{
						stateChanged.Invoke(this, EventArgs.Empty);
						CipherTransform.WriteLog(ContextHolder.DecodeString(110436926, 7, typeof(Sha256Core)), '\u0183', 470);
					}
					monitor.pollTimer.Stop();
				}
				else if (monitor.serviceStatus == ServiceControllerStatus.Stopped)
				{
					if (monitor.statusChanged != null)
					{
						monitor.statusChanged.Invoke(this, EventArgs.Empty);
						DsaSignatureBase.LogMessage(ContextHolder.DecodeString(110436901, 4, typeof(HashAlgorithmKind)), 518, 614);
					}
					monitor.pollTimer.Stop();
				}
				return;
			}

			// No target status was seen, so the code checks whether the 10 s limit has passed
			// since the request.
			TimeSpan elapsed = DateTime.Now - monitor.lastChecked;
			if (elapsed.TotalMilliseconds > TimeoutMilliseconds)
			{
				monitor.pollTimer.Stop();
				// On timeout it raises the event for the state the service stayed in. It raises
				// closing if a start was requested and state-changed if a stop was requested.
				if (requestedStatus == ServiceControllerStatus.Stopped)
				{
					if (stateChanged != null)
					{
						stateChanged.Invoke(this, EventArgs.Empty);
					}
				}
				else
				{
					if (monitor.statusChanged != null)
					{
						monitor.statusChanged.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
