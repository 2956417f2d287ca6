/*
 * Request lifecycle hooks: before, after, serialized, retry, success and failure; the last three
 * also receive an error reporter, and failure also receives the exception.
 */
namespace QueryEngine {
	using System;

	internal interface IRequestObserver {
		void OnBeforeRequest(QueryEngine.IValueHolder request);
		void OnAfterRequest(QueryEngine.IValueHolder request);
		void OnRequestSerialized(QueryEngine.IValueHolder request);
		void OnRequestRetry(QueryEngine.IValueHolder request, QueryEngine.IErrorReporter reporter);
		void OnRequestSucceeded(QueryEngine.IValueHolder request, QueryEngine.IErrorReporter reporter);
		void OnRequestFailed(QueryEngine.IValueHolder request, QueryEngine.IErrorReporter reporter, System.Exception error);
	}
}
