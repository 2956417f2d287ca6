/*
 * Singleton reached through the static Instance field. CreateLogger ignores its name and returns a
 * new ActivityLogger, and CreateThread wraps the delegate in a Thread that has not been started.
 */
using System.Threading;
namespace DataProvider {
	sealed class WorkerFactory {
		public ActivityLogger CreateLogger(string name) {
			return new ActivityLogger(null);
		}
		private WorkerFactory() { }
		public static WorkerFactory Instance = new WorkerFactory();
		public System.Threading.Thread CreateThread(System.Threading.ThreadStart start) {
			return new System.Threading.Thread(start);
		}
	}
}
