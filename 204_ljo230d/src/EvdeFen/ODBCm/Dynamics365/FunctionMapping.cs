/*
 * Runs a list of function mappers over the nodes of a query, and the first mapper that accepts a
 * node replaces it. FunctionMappingVisitor checks function calls in Visit(QueryNode) and every
 * select column in Visit(SelectColumn). FunctionMapper subclasses receive a FunctionMappingArgs
 * carrying the visitor's Settings, while other IFunctionMapper implementations are called through
 * the one-argument CanMap and Map. FunctionMappers holds two static lists, Default and Alternate,
 * each filled with mappers of the same five types in the same order.
 */
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Applies a list of function mappers to the expressions of a query.
	/// </summary>
	internal sealed class FunctionMappingVisitor : ExpressionVisitor
	{
		private readonly IList<IFunctionMapper> mappers;

		public FunctionMappingVisitor(IList<IFunctionMapper> mappers)
		{
			this.mappers = mappers;
		}

		protected override QueryNode Visit(QueryNode node)
		{
			// For a function call only FunctionMapper instances are tried, and other mappers are
			// skipped. The first one whose CanMap accepts returns its mapped node, and that node
			// is not visited further.
			if (node is FunctionCall)
			{
				foreach (IFunctionMapper mapper in mappers)
				{
					if (mapper is FunctionMapper)
					{
						FunctionMapper functionMapper = (FunctionMapper)mapper;
						// A new args object is built for each attempt, carrying the visitor's
						// current Settings.
						FunctionMappingArgs args = new FunctionMappingArgs();
						args.Settings = Settings;
						if (functionMapper.CanMap((SelectColumn)node, args))
						{
							return functionMapper.Map((SelectColumn)node, args);
						}
					}
				}
			}
			return base.Visit(node);
		}

		protected override SelectColumn Visit(SelectColumn column)
		{
			// A FunctionMapper that accepts ends the loop, and its result is returned without
			// being visited. A plain IFunctionMapper that accepts replaces column and the loop
			// goes on, so later mappers see the mapped column. When no FunctionMapper accepts, the
			// final column goes through base.Visit.
			foreach (IFunctionMapper mapper in mappers)
			{
				if (mapper is FunctionMapper)
				{
					FunctionMapper functionMapper = (FunctionMapper)mapper;
					FunctionMappingArgs args = new FunctionMappingArgs();
					args.Settings = Settings;
					if (functionMapper.CanMap(column, args))
					{
						return (SelectColumn)functionMapper.Map(column, args);
					}
				}
				else if (mapper.CanMap(column))
				{
					column = (SelectColumn)mapper.Map(column);
				}
			}
			return base.Visit(column);
		}
	}

	/// <summary>
	/// Base class for mappers that also receive the translator settings.
	/// </summary>
	internal abstract class FunctionMapper : IFunctionMapper
	{
		/// <summary>
		/// These defaults map nothing: each CanMap returns false and each Map returns null, so a
		/// subclass overrides the pair it is called through.
		/// </summary>
		public virtual QueryNode Map(SelectColumn column)
		{
			return null;
		}

		public virtual bool CanMap(SelectColumn column)
		{
			return false;
		}

		public virtual QueryNode Map(SelectColumn column, FunctionMappingArgs args)
		{
			return null;
		}

		public virtual bool CanMap(SelectColumn column, FunctionMappingArgs args)
		{
			return false;
		}
	}

	/// <summary>
	/// The function mapper lists in use.
	/// </summary>
	internal sealed class FunctionMappers
	{
		public static SafeList<IFunctionMapper> Default;
		public static SafeList<IFunctionMapper> Alternate;

		/// <summary>
		/// Default and Alternate are separate lists that hold separate mapper instances.
		/// </summary>
		static FunctionMappers()
		{
			Default = new SafeList<IFunctionMapper>();
			Alternate = new SafeList<IFunctionMapper>();
			Default.Add(new StringFunctionMapper());
			Default.Add(new DateFunctionMapper());
			Default.Add(new MathFunctionMapper());
			Default.Add(new ConversionFunctionMapper());
			Default.Add(new SystemFunctionMapper());
			Alternate.Add(new StringFunctionMapper());
			Alternate.Add(new DateFunctionMapper());
			Alternate.Add(new MathFunctionMapper());
			Alternate.Add(new ConversionFunctionMapper());
			Alternate.Add(new SystemFunctionMapper());
		}

		private FunctionMappers()
		{
		}
	}

	/// <summary>
	/// Values handed to a function mapper.
	/// </summary>
	internal sealed class FunctionMappingArgs
	{
		public TranslatorSettings Settings;
	}
}
