using EvdeFen.EntityFrameworkCore.Storage;
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.JSON.Storage.Internal;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.JSON.Storage
{
	/// <summary>
	/// Builder whose commands run as JSONRelationalCommand instead of the default relational
	/// command.
	/// </summary>
	public class JSONCommandBuilder : RelationalCommandBuilder
	{
		public JSONCommandBuilder(RelationalCommandBuilderDependencies dependencies) 
					: base(dependencies)
		{ }

		/// <summary>
		///     Returns a command with the contents of this builder.
		///     Once a command has been built, the builder should
		///     not be used for any further operations.
		/// </summary>
		/// <returns>
		///     The relational command.
		/// </returns>
		public override IRelationalCommand Build()
		{
			// The SQL text is taken from the builder's accumulated text together with its
			// parameters at the time Build is called.
			return CreateCommand(
				Dependencies, 
				ToString(), 
				Parameters);
		}

		private static IRelationalCommand CreateCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
		{
			return new JSONRelationalCommand(
				dependencies, 
				commandText, 
				parameters);
		}
	}
}
