using System.Data.Common;

namespace QueryRewriting
{
	internal sealed partial class ExpressionEvaluator
		: GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
	{
		/// <summary>
		/// Mode 0 is passed to the base. Progress and listing events are forwarded only when the
		/// owner implements KFE.
		/// </summary>
		public ExpressionEvaluator(object owner, object settings)
			: base(owner, settings, 0)
		{
			this.a = new ObjectList2();
			this.D = new ObjectList2();
			this.J = new ObjectList2();
			this.f = null;
			if (owner is KFE)
			{
				this.f = (KFE)owner;
			}
		}

		/// <summary>
		/// The path is split into two parts; an empty second part takes the SG branch. A
		/// PgpException gives false, while other exceptions still propagate.
		/// </summary>
		public bool TryEvaluate(string path)
		{
			TextBuilder2 stx = new TextBuilder2();
			TextBuilder2 stx2 = new TextBuilder2();
			TransferCore.SplitPath(path, stx, stx2, true);
			this.R(stx.b());
			bool result;
			try
			{
				if (stx2.S() == 0)
				{
					this.SG();
				}
				else
				{
					this.qc(stx2.b());
				}
				result = true;
			}
			catch (PgpException)
			{
				result = false;
			}
			return result;
		}

		protected internal override SignatureFields BM()
		{
			return new SignatureFields();
		}

		protected internal override RequestSettings2 Bz()
		{
			return new RequestSettings2();
		}

		protected internal override ObjectInfo2 Mj()
		{
			return new ObjectInfo2();
		}

		protected internal override ObjectList2 Md()
		{
			return this.a;
		}

		protected internal override ObjectList2 Mn()
		{
			return this.D;
		}

		protected internal override ObjectList2 MP()
		{
			return this.J;
		}

		public override void OnFragmentProgress(int index, int count, bool[] cancel)
		{
			if (this.f != null)
			{
				this.f.yr(index, count, cancel);
			}
		}

		/// <summary>
		/// Entry details are forwarded to the owner; nothing happens without a KFE owner.
		/// </summary>
		public override void o(int kind, string name, string path, long size, string modified, string tag, string owner)
		{
			if (this.f != null)
			{
				this.f.P(kind, name, path, size, modified, tag, owner);
			}
		}
	}
}
