/*
 * Page slot extension with begin, fail and end calls for each row sender.
 */
using System.Runtime.CompilerServices;

namespace QueryRewriting {
	internal interface IRequestChannel : IPageSlot
	{
		void Begin(IRowSender sender);

		void Fail(IRowSender sender, CodedException error);

		void End(IRowSender sender);
	}
}
