/*
 * Acts as a lifecycle listener that only records completion: the end, failure, error and cancel
 * callbacks set IsFinished, and the failure callbacks also keep the error text.
 */
using System;

namespace BigQueryConnector {
	// records when a request has finished and whether it failed
	internal sealed class CompletionWaiter : ILifecycle {
		public volatile bool IsFinished = false;
		public volatile string FailureMessage = null;

		public void OnBegin() {
		}
		
		public void SignalCompletion() {
			IsFinished = true;
		}

		public void SetFailure(System.Exception error) {
			// The message is stored before the volatile flag, so a waiter that sees IsFinished
			// also sees FailureMessage.
			FailureMessage = StringUtils.sA(error);
			IsFinished = true;
		}

		public void SetError(System.Exception error) {
			FailureMessage = StringUtils.sA(error);
			IsFinished = true;
		}

		public void OnProgress() {
		}

		public void MarkCancelled() {
			IsFinished = true;
		}

		/// <summary>
		/// Polls the flag, passing 250 to each pause, until one of the finishing callbacks has run.
		/// </summary>
		public void WaitForCompletion() {
			object monitor = new object();
			while (!IsFinished) {
				BigQueryCommand.Pause(monitor, 250);
			}
		}
	}
}
