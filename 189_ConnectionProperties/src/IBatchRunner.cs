using System;

namespace ConnectionProperties
{
	interface IBatchRunner
	{
		void Run(CommandHandle handle, ResultMetadata metadata);

		void RunWith(CommandHandle handle, ResultMetadata metadata, ParameterCollection parameters);

		void Reset();

		int[] GetResults();

		/// <summary>
		/// GetCountAt and GetErrorAt are indexed per batch entry.
		/// </summary>
		int GetCountAt(int index);

		Exception GetErrorAt(int index);

		int GetTotal();

		void SetLabel(string name, string label);

    }
}
