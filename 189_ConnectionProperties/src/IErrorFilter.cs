using System;

namespace ConnectionProperties
{
	interface IErrorFilter
	{
		bool Handles(Exception exception);

		void Report(Exception exception);
    }
}
