/*
 * Collects trace output as strings in an in-memory queue on each listener instance so another
 * caller can pull it out later. Write adds a message under the instance's syncRoot lock, and
 * DrainMessages walks a listener collection from a helper, skips entries of other types, and
 * empties each queue under that same lock into one list. The TraceData and TraceEvent overloads
 * first turn their arguments into one string, then pass it on to Write or a helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Ciphers {
	internal sealed class QueuedTraceListener : TraceListener {

		/// <summary>
		/// Shared by Write and DrainMessages, so both touch it only while holding syncRoot.
		/// </summary>
		private Queue<string> messages = new Queue<string>();

		private object syncRoot = new object();

		public QueuedTraceListener()
		: base() {
			OutputFilter.SetTraceOptions<TraceListener>(this, TraceOptions.None, 966, 996);
		}

		/// <summary>
		/// Returns every message queued on the matching listeners, oldest first within each
		/// listener, and leaves those queues empty; with nothing queued the list is empty.
		/// </summary>
		public static IList<string> DrainMessages() {
			List<string> result = new List<string>();
			IEnumerator entries = KeyStore.EnumerateEntries<TraceListenerCollection>(XteaBlockCore.GetTraceListeners(750, 749), 877, 852) as IEnumerator;
			try {
				while (entries.MoveNext()) {
					QueuedTraceListener listener = entries.Current as QueuedTraceListener;
					if (listener == null) {
						continue;
					}
					object syncObject = null;
					// Starts false, so the finally block releases only a lock that was actually
					// taken.
					bool lockTaken = false;
					try {
						KeyDeriver.EnterLock<object>(syncObject = listener.syncRoot, ref lockTaken, 'Ϳ', 826);
						// Draining inside the lock means a concurrent Write lands either before
						// this loop and is returned, or after it and waits for the next call.
						while (listener.messages.Count > 0) {
							result.Add(listener.messages.Dequeue());
						}
					} finally {
						if (lockTaken) {
							SubMainForm.ReleaseLock<object>(syncObject, 980, 952);
						}
					}
				}
			} finally {
				// Disposes the enumerator even when a dequeue or lock call throws.
				IDisposable disposable = entries as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
			}
			return result;
		}

		public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data) {
			Write(SerializedBlock.ConvertToString<object>(data, 129, 216));
		}

		public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data) {
			StringBuilder builder = new StringBuilder();
			for (int index = 0; index < data.Length; index++) {
				// Each item is converted to its string form, so items of any type are accepted.
				string item = Convert.ToString(data[index]);
				// For data {1, "a"}, "1" is appended alone; "a" follows a separator string because
				// the builder is no longer empty.
				if (PrivateKeyDecoder.GetLength<StringBuilder>(builder, 404, 'Ʒ') > 0) {
					KeyStore.AppendText<string, StringBuilder>(builder, EncodedRecord.DecodeString(null, 2130590287, 7, id), '˓', 727);
				}
				KeyStore.AppendText<string, StringBuilder>(builder, item, ')', 45);
			}
			Write(builder.ToString());
		}

		/// <summary>
		/// This overload carries no message, so nothing is queued.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id) {
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args) {
			Write(DsaSignatureBase.FormatMessage<string>(format, args, 745, 700));
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message) {
			TrailerEncoder.WriteMessage<TraceListener, string>(this, message, 922, 933);
		}

		public override void Write(string message) {
			object syncObject = null;
			bool lockTaken = false;
			try {
				// Uses the same sync object that DrainMessages locks, so enqueue and drain never
				// overlap.
				KeyDeriver.EnterLock<object>(syncObject = syncRoot, ref lockTaken, 'ƪ', 495);
				messages.Enqueue(message);
			} finally {
				if (lockTaken) {
					SubMainForm.ReleaseLock<object>(syncObject, 770, 878);
				}
			}
		}

		public override void WriteLine(string message) {
			TrailerEncoder.WriteMessage<TraceListener, string>(this, message, 1001, 982);
		}

		[System.Security.SecuritySafeCritical]
		static QueuedTraceListener() {
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime order these fields, so code must not depend on the
		/// struct's memory layout.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct RecordHeader {
			internal int Size;

			internal long Timestamp;

			internal byte[] Data;
		}

		[System.Security.SecuritySafeCritical]
		internal static bool CheckPrincipalRole<T0>(T0 principal, WindowsBuiltInRole role, int tokenA, char tokenB) where T0 : WindowsPrincipal {
			return principal.IsInRole(role);
		}

		[System.Security.SecuritySafeCritical]
		internal static byte GetRedChannel(ref Color color, short tokenA, char tokenB) {
			return color.R;
		}
	}
}
