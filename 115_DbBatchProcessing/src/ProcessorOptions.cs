/*
 * Holds batch settings with their defaults and tests bits in three flag fields. Clone copies every
 * field into a new instance, so a field added later must also be copied there or the copy keeps
 * its default.
 */
using System.Timers;
using System.Data.Common;

namespace DbBatchProcessing {
	internal class ProcessorOptions {
		public int				ModeFlags = 3;
		public int				OptionFlags = 0;
		public int				ExtraFlags = 0x1A;
		public bool				UseTransactions = true,UseMerge = false;
		public int				RetryCount = 0;
		public int				BatchLimit = 100,MaxRows = -1,TimeoutSeconds = 300;
		public string			Prefix = null,Suffix = null;
		public bool				IsVerbose = false;
		public int				MaxLength = -1;
		public bool				AllowNulls = true,SkipValidation = false;
		
		public ProcessorOptions() {}
		
		/// <summary>
		/// True when flag shares any bit with ModeFlags, not necessarily all of them. With
		/// ModeFlags 3, flag 2 gives 3&amp;2=2 and true, flag 4 gives 0 and false, and flag 6 gives
		/// 2 and true.
		/// </summary>
		public bool HasModeFlag(int flag) {
			return (this.ModeFlags & flag) > 0;
		}
		
		public bool HasExtraFlag(int flag) {
			return (this.ExtraFlags & flag) > 0;
		}
		
		public bool HasOptionFlag(int flag) {
			return (this.OptionFlags & flag) > 0;
		}
		
		public ProcessorOptions Clone() {
			ProcessorOptions copy = new ProcessorOptions();
			copy.ModeFlags = this.ModeFlags;
			copy.OptionFlags = this.OptionFlags;
			copy.ExtraFlags = this.ExtraFlags;
			copy.UseTransactions = this.UseTransactions;
			copy.UseMerge = this.UseMerge;
			copy.RetryCount = this.RetryCount;
			copy.BatchLimit = this.BatchLimit;
			copy.MaxRows = this.MaxRows;
			copy.TimeoutSeconds = this.TimeoutSeconds;
			copy.Prefix = this.Prefix;
			copy.Suffix = this.Suffix;
			copy.IsVerbose = this.IsVerbose;
			copy.MaxLength = this.MaxLength;
			copy.AllowNulls = this.AllowNulls;
			copy.SkipValidation = this.SkipValidation;
			return copy;
		}
	}
}
