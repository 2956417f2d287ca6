/*
 * Overrides Wrap to pass the base processor's result, as a RawResultSet, into a new
 * WrappedResultSet.
 */
using System.Runtime.CompilerServices;
using ProviderMetadata;

namespace ProviderMetadata
{
	internal sealed class ResultWrapper : ResultProcessorBase
	{
		public ResultWrapper(ResultSource source, ConnectionSettings settings) : base(source, settings)
		{
		}

		public override ResultSet Wrap(QueryContext context, ParameterSet parameters)
		{
			// A base result of any other type makes this cast throw InvalidCastException.
			RawResultSet rawResult = (RawResultSet)base.Wrap(context, parameters);
			ResultSet result = new WrappedResultSet(rawResult);
			return result;
		}
	}
}
