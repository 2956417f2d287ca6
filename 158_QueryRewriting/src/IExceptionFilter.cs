/*
 * Two-step filter: CanHandle tests an exception and Handle processes it.
 */
using System;

namespace QueryRewriting {
	internal interface IExceptionFilter
	{
		bool CanHandle(Exception error);

		void Handle(Exception error);
	}
}
