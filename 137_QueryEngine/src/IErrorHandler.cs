/*
 * Tests whether an exception can be handled, and handles it.
 */
namespace QueryEngine {
	using System;

	internal interface IErrorHandler {
		bool CanHandle(System.Exception error);
		void Handle(System.Exception error);
	}
}
