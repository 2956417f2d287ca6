/*
 * Forwards formatted entries, configuration and filters to a wrapped LogWriterHandle, taking its
 * verbosity from the handle at construction. Every setter does nothing when no handle was given,
 * or after Detach.
 */
namespace QueryRewriting
{
	internal class ForwardingTarget : TargetBase
	{
		protected internal LogWriterHandle wrappedTarget;

		public ForwardingTarget(LogWriterHandle logProvider, string prefix) : base(prefix)
		{
			if (logProvider != null)
			{
				this.wrappedTarget = logProvider;
				this.verbosity = logProvider.GetLevel();
			}
		}

		public virtual void AddListener(LogWriter data)
		{
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetConfig(data);
			}
		}

		public virtual void AddFilter(IIndexWriter data)
		{
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetObserver(data);
			}
		}

		public virtual void WriteMessage(string value)
		{
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetHeader(value);
			}
		}

		public virtual void SetSourceName(string value)
		{
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetLabel(value);
			}
		}

		public virtual void SetPrefix(string value)
		{
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetOutputPath(value);
			}
		}

		public override void ParseFilter(string names)
		{
			base.ParseFilter(names);
			if (this.wrappedTarget != null)
			{
				this.wrappedTarget.SetFilters(names);
			}
		}

		/// <summary>
		/// No null check is needed here, because base Log calls this only after IsSupported, which
		/// requires HasTarget.
		/// </summary>
		protected override void EmitMessage(int type, string message)
		{
			this.wrappedTarget.Log(type, message);
		}

		protected override bool HasTarget()
		{
			return this.wrappedTarget != null;
		}

		protected override IChainBuilder PrepareRecord(IChainBuilder record)
		{
			record = base.PrepareRecord(record);
			// A record without a name gets the current thread id chained on, after the base has
			// added the instance id.
			if (record.BuildName() == null)
			{
				record = record.ChainLong(StringUtil2.GetThreadId());
			}
			return record;
		}

		/// <summary>
		/// Releases the handle by name and resets categories and verbosity, so IsSupported fails
		/// from then on.
		/// </summary>
		public virtual void Detach()
		{
			if (this.wrappedTarget != null)
			{
				LogWriterHandle.Release(this.wrappedTarget.GetName());
				this.wrappedTarget = null;
			}
			if (this.categoryMap != null)
			{
				this.categoryMap.Clear();
			}
			this.categoryMap = null;
			this.verbosity = 0;
		}
	}
}
