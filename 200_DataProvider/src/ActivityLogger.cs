/*
 * Logger whose members all have empty bodies, so every call does nothing; Dispose only forwards to
 * Close.
 */
using System;
namespace DataProvider {
	sealed class ActivityLogger : IDisposable {
		public ActivityLogger(object context) { }
		public void Open() { }
		public void Reset() { }
		public void Record(string name, string value) { }
		public void RecordError(System.Exception error) { }
		public void RecordFailure(System.Exception error) { }
		public void Note(string message) { }
		public void Close() { }
		public void Dispose() { Close(); }
	}
}
