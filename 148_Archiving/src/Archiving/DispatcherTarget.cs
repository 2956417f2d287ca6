/*
 * Routes log entries and settings to an attached ConnectionContext. The constructor takes its
 * level from the context, and each setter passes its value on only while a context is attached.
 * IsOpen reports attachment, so LogComponent's IsEnabled check keeps WriteEntry from running after
 * Detach. Detach passes the context's I() value to ConnectionContext.M, drops the context, and
 * clears the categories and level.
 */
namespace Archiving
{
	internal class DispatcherTarget : LogComponent
	{
		protected internal ConnectionContext Dispatcher;

		public DispatcherTarget(ConnectionContext context, string logId) : base(logId)
		{
			bool flag = context != null;
			if (flag)
			{
				this.Dispatcher = context;
				this.Level = context.K();
			}
		}

		public virtual void SetSink(LogSink sink)
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.t(sink);
			}
		}

		public virtual void Publish(ProfileConfig config)
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.L(config);
			}
		}

		public virtual void SetTitle(string value)
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.K(value);
			}
		}

		public virtual void SetFooter(string value)
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.q(value);
			}
		}

		public virtual void SetLayout(string value)
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.f(value);
			}
		}

		public override void SetCategories(string categories)
		{
			base.SetCategories(categories);
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				this.Dispatcher.b(categories);
			}
		}

		/// <summary>
		/// Reached only through Log after IsEnabled has confirmed IsOpen, so Dispatcher is non-null
		/// here.
		/// </summary>
		protected override void WriteEntry(int level, string message)
		{
			this.Dispatcher.j(level, message);
		}

		protected override bool IsOpen()
		{
			bool result = this.Dispatcher != null;
			return result;
		}

		/// <summary>
		/// Builds on the base preparation: when dY() is null, the context is replaced by the result
		/// of RN with a StringUtil.Wl() value.
		/// </summary>
		protected override CertificateInfo PrepareContext(CertificateInfo context)
		{
			context = base.PrepareContext(context);
			bool flag = context.dY() == null;
			if (flag)
			{
				context = context.RN(StringUtil.Wl());
			}
			return context;
		}

		public virtual void Detach()
		{
			bool flag = this.Dispatcher != null;
			if (flag)
			{
				ConnectionContext.M(this.Dispatcher.I());
				this.Dispatcher = null;
			}
			this.Categories = null;
			this.Level = 0;
		}
	}
}
