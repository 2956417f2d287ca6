/*
 * Returns a native query reader when a request's command targets a source named NativeQuery, and
 * null for any other request, so a null result means the request needs other handling. A
 * NativeQuery command must pass the select-all shape test or the call throws; the target's first
 * argument then supplies the result metadata for a rebuilt request.
 */
namespace ConnectionProperties
{
	internal class NativeQueryFactory
	{
		public static CommandHandle CreateNativeQuery(ConnectionHandle connection, CommandRequest request)
		{
			CommandHandle result;
			bool flag = request.o().l() == null;
			if (!flag)
			{
				NativeCommand command = request.o().l();
				flag = (command.WI() == null || !command.WI().QY());
				if (!flag)
				{
					FilterBuilder target = command.WI();
					flag = !StringUtil2.gM("NativeQuery", target.m());
					if (!flag)
					{
						bool isSelectAll;
						if (command.WL().i() == 1 && command.WL().r(0) is KeyColumnInfo && command.WK() == null && (command.vY() == null || command.vY().i() == 0) && (command.WR() == null || command.WR().i() == 0))
						{
							isSelectAll = (command.vO() == null || command.vO().i() == 0);
						}
						else
						{
							isSelectAll = false;
						}
						flag = !isSelectAll;
						if (flag)
						{
							throw Resources2.X("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.", new object[0]);
						}
						// A FunctionCall argument builds the metadata directly from its own value;
						// any other argument goes through ResultMetadata.k instead.
						IParameterValue argument = target.o().N().r(0);
						ResultMetadata metadata = null;
						flag = !(argument is FunctionCall);
						if (!flag)
						{
							metadata = new ResultMetadata(((FunctionCall)argument).o());
						}
						else
						{
							metadata = ResultMetadata.k(argument.Wv().V(""));
						}
						// The rebuilt request swaps in the new metadata and keeps the original
						// request's other three values in the same order.
						CommandRequest nativeRequest = new CommandRequest(metadata, request.e(), request.p(), request.a());
						NativeQueryReader reader = new NativeQueryReader(connection, nativeRequest);
						reader.MU(true);
						result = reader;
						return result;
					}
				}
			}
			result = null;
			return result;
		}
	}
}
