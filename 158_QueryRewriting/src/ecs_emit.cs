using System;
using System.Data.Common;
using System.Collections.Concurrent;
using EvdeFen.Sql;

#pragma warning disable 0219, 1591
namespace QueryRewriting
{
		/// <summary>
		/// Holds fixed limits as mutable static long fields, so any code can reassign them;
		/// MaxUInt32 is the largest 32-bit unsigned value held in an Int64.
		/// </summary>
		internal sealed class NumericConstants
	{
		/// <summary>
		/// Constant forced up to Int64.
		/// </summary>
		public static long ZeroValue = 0L;
		
		/// <summary>
		/// Constant forced up to Int64.
		/// </summary>
		public static long MaxUInt32 = 4294967295L;
		
		/// <summary>
		/// Constant forced up to Int64.
		/// </summary>
		public static long OneValue = 1L;
	}
		internal sealed class DriverErrorTag : ErrorPolicy {}
		internal sealed class DriverExceptionHelper : ExceptionFactory
	{
		/// <summary>
		/// Helper function for DriverExceptionHelper
		/// </summary>
		public static EvdeFen.Sql.DriverException CreateTaggedException(EvdeFen.Sql.ErrorRecord record)
		{
			var exception = new EvdeFen.Sql.DriverException(record);
			// The returned exception carries a fresh DriverErrorTag, which IsTaggedError detects.
			return exception.WithErrorPolicy(new QueryRewriting.DriverErrorTag());
		}
		
		/// <summary>
		/// Helper function for DriverExceptionHelper
		/// </summary>
		public static bool IsTaggedError(CodedException error)
		{
			// Only a DriverException can carry an error policy, so the tag is checked there first.
			var driverException = (object)error as EvdeFen.Sql.DriverException;
			if (driverException != null)
			{
				return (object)driverException.GetErrorPolicy() is QueryRewriting.DriverErrorTag;
			}
			// Errors that are not a DriverException count as tagged only when they are a
			// TaggedDriverError.
			return (object)error is QueryRewriting.TaggedDriverError;
		}

	}
		/// <summary>
		/// Every setting starts off.
		/// </summary>
		internal class OptionFlags
	{
		public bool EnableCache = false;
		public bool SkipValidation = false;
		public bool UseNativeDriver = false;
		public bool ForceSync = false;
		public bool TrackChanges = false;
		public bool HasHeader = false;
		public bool IsReadOnly = false;
		public bool LogQueries = false;
		public bool FlushOnClose = false;
		public bool StrictMode = false;

	}
}
