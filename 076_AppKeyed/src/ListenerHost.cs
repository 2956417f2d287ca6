using System;
using System.Collections.Generic;

namespace App.Keyed {
	internal sealed class ListenerHost : ServiceBase {
		// Start and stop handlers
		private EventHandler<System.EventArgs> _started;
		private EventHandler<System.EventArgs> _stopped;
		
		// True if driver is running
		private bool _running = false;
		// List of listeners
		private List<IListener> _listeners = new List<IListener>();
		
		// Constructor
		public ListenerHost() {
			_listeners.Add(new DefaultListener());
		}
		
		// Start and stop event
		public event EventHandler<System.EventArgs> Started {
			add { _started += value; }
			remove { _started -= value; }
		}
		public event EventHandler<System.EventArgs> Stopped {
			add { _stopped += value; }
			remove { _stopped -= value; }
		}
		
		// Synchronous stop and start
		public bool IsRunning() {
			bool running = _running;
			return running;	
		}
		
		public bool Start() {
			bool started = StartInternal(false);
			return started;	
		}
		public bool StartIgnoringErrors() {
			bool started = StartInternal(true);
			return started;	
		}
		
		private bool StartInternal(bool ignoreErrors) {
			// The running flag and the Started event change only after every listener started.
			if (StartListeners(ignoreErrors)) {
				_running = true;
				if (_started != null) _started(this, System.EventArgs.Empty);
				return true;
			} else return false;
		}
		
		public bool Stop() {
			// If any listener fails to stop, the host stays marked as running and Stopped is not
			// raised.
			if (StopListeners()) {
				_running = false;
				if (_stopped != null) _stopped(this, System.EventArgs.Empty);
				return true;
			} else return false;
		}
		
		// Attempts to start the listeners and returns true if succeeds, false if not.
		private bool StartListeners(bool ignoreErrors) {
			// The lock is static, so all hosts share it. It is reentrant, which lets the rollback
			// call StopListeners while it is held.
			lock(_syncRoot) {
				bool success = true;
				foreach (IListener listener in _listeners) {
					try {
						// A listener that returns false or throws ends the loop and counts as
						// failure. An exception is logged unless errors are ignored.
						if (listener.xf() && !listener.xx()) {
							bool started = listener.fc(ignoreErrors);
							if (!started) {
								success = false;
								break;
							}
						}
					} catch (System.Exception ex) {
						if (!ignoreErrors) Logger.W("Listeners could not be initialized.", ex);
						success = false;
						break;
					}
				}
				// Rollback if any driver is not able to startup
				if (!success) StopListeners();
				return success;
			}
		}
		
		// Stops the execution of the listeners. 
		private bool StopListeners() {
			lock(_syncRoot) {
				bool success = true;
				foreach(IListener listener in _listeners) {
					try {
						listener.xi();
					} catch (System.Exception ex) {
						success = false;
						Logger.W("Listeners could not be stopped.", ex);
					}
				}
				return success;
			}
		}
		
		private static Object _syncRoot = new Object();
	}
}
