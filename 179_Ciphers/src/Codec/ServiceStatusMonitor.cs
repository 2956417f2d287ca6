/*
 * Watches the state of a Windows service while it is started or stopped, and raises events when it
 * reaches the requested state or when ten seconds pass first. IsClosed and IsWritable each record
 * a target status and a start time, touch the shared timer, and ask ServiceManager to start or
 * stop the service. A 100 ms timer then polls the service in OnTimerElapsed and compares the
 * result with the stored status and target. Reaching Running raises the change event and reaching
 * Stopped raises Completed, while a timeout raises the other event.
 */
using System;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Codec
{
	internal sealed class ServiceStatusMonitor: IObservableSource
	{
		/// <summary>
		/// The status OnTimerElapsed waits for: Running after IsClosed, Stopped after IsWritable.
		/// </summary>
		private ServiceControllerStatus targetStatus;

		/// <summary>
		/// Set when a start or stop is requested; OnTimerElapsed measures the ten-second limit from
		/// here.
		/// </summary>
		private DateTime startTime;

		private System.Timers.Timer timer;

		private EventHandler<EventArgs> statusChanged;

		/// <summary>
		/// Holds the last status seen and the Completed delegate, which both the handler methods
		/// and the timer callback use.
		/// </summary>
		private ServiceStates.ServiceStateHolder state;

		public ServiceStatusMonitor()
		{
			// Polls every 100 ms once it runs; the callback is attached right after construction.
			timer = new System.Timers.Timer(100.0);
			TeaAlgorithm2.AddElapsed<ElapsedEventHandler, System.Timers.Timer>(timer, new ElapsedEventHandler(OnTimerElapsed), 932, 929);
		}

		/// <summary>
		/// Synchronized, so adding and removing handlers lock on this instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		[SpecialName]
		public void AddChangeHandler(EventHandler<EventArgs> handler)
		{
			statusChanged = (EventHandler<EventArgs>)TeaEncryptor.CombineDelegates<Delegate, Delegate>(statusChanged, handler, 607, 561);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		[SpecialName]
		public void RemoveChangeHandler(EventHandler<EventArgs> handler)
		{
			statusChanged = (EventHandler<EventArgs>)DelegateHelper.RemoveHandler<Delegate, Delegate>(statusChanged, handler, 162, 186);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		[SpecialName]
		public void AddCompleteHandler(EventHandler<EventArgs> handler)
		{
			object combined = (EventHandler<EventArgs>)TeaEncryptor.CombineDelegates<Delegate, Delegate>(state.Completed, handler, 649, 743);
			state.Completed = combined as EventHandler<EventArgs>;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		[SpecialName]
		public void RemoveCompleteHandler(EventHandler<EventArgs> handler)
		{
			object remaining = (EventHandler<EventArgs>)DelegateHelper.RemoveHandler<Delegate, Delegate>(state.Completed, handler, 787, 779);
			state.Completed = (EventHandler<EventArgs>)remaining;
		}

		[SpecialName]
		public bool IsOpen()
		{
			bool result = ServiceManager.GetServiceStatus() == ServiceControllerStatus.Running;
			return result;
		}

		/// <summary>
		/// Records the current status before starting the service, so the timer fires only on a
		/// real change to Running; any exception is logged and turned into false.
		/// </summary>
		public bool IsClosed()
		{
			bool result = default(bool);
			object inner;
			ServiceControllerStatus serviceControllerStatus;
			try
			{
				ResourceLoader.LogMessage<string>(AssemblyLoader.DecodeSecondary('~', 695922688, 6, 3), 670, 684);
				targetStatus = ServiceControllerStatus.Running;
				serviceControllerStatus = ServiceManager.GetServiceStatus();
				state.Status = serviceControllerStatus;
				ServiceManager.EnsureServiceRunning();
				startTime = TimestampWriter.GetTimestamp(939, 956);
				Sha224Digest.PulseTimer<System.Timers.Timer>(timer, '͓', 810);
				result = true;
			}
			catch (Exception ex)
			{
				inner = ReverseStage.UnwrapException<Exception>(ex, 242, 136) ?? ex;
				kwo170F.Qog.e(MelmeTro.core.ConfigSetting.Ⴅ(4, 233230739, typeof(Block16)), (Exception)inner);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Does the same work as IsClosed and returns its result.
		/// </summary>
		public bool IsReadable()
		{
			bool result = IsClosed();
			return result;
		}

		/// <summary>
		/// Unlike IsClosed, this does not refresh state.Status first, so the last recorded status
		/// is compared with Stopped.
		/// </summary>
		public bool IsWritable()
		{
			object inner;
			bool result;
			try
			{
				targetStatus = ServiceControllerStatus.Stopped;
				startTime = TimestampWriter.GetTimestamp(519, 528);
				Sha224Digest.PulseTimer<System.Timers.Timer>(timer, 'ʓ', 746);
				ServiceManager.EnsureServiceStopped();
				result = true;
			}
			catch (Exception ex)
			{
				inner = ReverseStage.UnwrapException<Exception>(ex, 602, 544) ?? ex;
				kwo170F.Qog.e(ErrorFormatter.GetMessage(6, 1143084619, null, 5), inner as Exception);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Runs on a thread-pool thread, so handlers are not called on the UI thread.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			ServiceControllerStatus serviceControllerStatus = ServiceManager.GetServiceStatus();
			// Both checks are needed: a status that changed to something other than the target,
			// such as StartPending, is ignored.
			if (serviceControllerStatus != state.Status && serviceControllerStatus == targetStatus)
			{
				state.Status = serviceControllerStatus;
				if (state.Status == ServiceControllerStatus.Running)
				{
					if (statusChanged != null)
					{
						statusChanged(this, EventArgs.Empty);
					}
				}
				else if (state.Status == ServiceControllerStatus.Stopped)
				{
					if (state.Completed != null)
					{
						state.Completed(this, EventArgs.Empty);
					}
				}
				ResourceLoader.LogMessage<string>(ErrorFormatter.GetMessage(9, 1143084586, null, 4), 84, 102);
				Sha224Digest.PulseTimer<System.Timers.Timer>(timer, 'æ', 156);
				return;
			}
			// On a timeout while waiting for Stopped, the change event fires; while waiting for
			// Running, Completed fires instead.
			TimeSpan elapsed = FrameWriter.ElapsedBetween(TimestampWriter.GetTimestamp(999, 1008), startTime, 552, 574);
			if (!(CipherHelper.GetTotalMilliseconds(ref elapsed, 85, 117) > 10000d))
			{
				return;
			}
			Sha224Digest.PulseTimer<System.Timers.Timer>(timer, 'ɪ', 528);
			RecordReader.ReportValue<string>(AssemblyLoader.DecodeString(127055302, 0, null), 'ũ', 'ĩ');
			if (targetStatus == ServiceControllerStatus.Stopped)
			{
				if (statusChanged != null)
				{
					statusChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				if (state.Completed != null)
				{
					state.Completed(this, EventArgs.Empty);
				}
			}
		}

		static ServiceStatusMonitor()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static string TransformString<T0>(T0 text, short key, char selector) where T0: class
		{
			// The operation is chosen by (selector XOR key) minus 58: 0 lowers case, 1 raises it,
			// 2 trims, and any other value returns null. For example, an XOR of 59 gives ToUpper.
			switch ((selector ^ key) - 58)
			{
			case 0:
				return ((string)(object)text).ToLower();
			case 1:
				return ((string)(object)text).ToUpper();
			case 2:
				return ((string)(object)text).Trim();
			default:
				return null;
			}
		}

		/// <summary>
		/// The two key arguments are ignored.
		/// </summary>
		internal static void SetVisible<T0>(T0 control, bool visible, char key1, short key2) where T0: Control
		{
			control.Visible = visible;
		}

		/// <summary>
		/// Returns the current thread's context and ignores both arguments; it may be null off a UI
		/// thread.
		/// </summary>
		internal static SynchronizationContext CurrentSynchronizationContext(char key1, short key2)
		{
			return SynchronizationContext.Current;
		}
	}
}
