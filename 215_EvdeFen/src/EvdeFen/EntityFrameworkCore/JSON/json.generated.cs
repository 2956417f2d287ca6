/*
 * Declares singleton EF Core options exposing a SupportEnhancedSql flag, and a factory interface
 * that creates DbDataAdapter instances.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Data.Common;
namespace EvdeFen.EntityFrameworkCore.JSON
{
	public interface IJSONOptions : ISingletonOptions
	{
		bool SupportEnhancedSql { get; }
	}
}
namespace Annotations
{
	internal interface IDataAdapterFactory
	{
		System.Data.Common.DbDataAdapter CreateDataAdapter();
	}
}
