/*
 * Abstract base for column-like expression items that carry an id, a name and replaceable EvY
 * metadata. Subclasses can supply a reference through Tq and a related expression through Te. The
 * defaults return null, so o() falls back to the id or the name alone, and i() falls back to
 * EpY.E(). o() joins the reference's v() text and the id, or the name when the id is null, with a
 * dot.
 */
using System;

namespace sx230X
{
    public abstract class EvW : EvT , EJK
	{
		private readonly string id;
		private readonly string name;
		private EvY metadata;
		public abstract bool Equals(string obj);
		protected EvW(string id, string name)
		{
			this.id = id;
			this.name = name ;
		}
		public virtual string r()
		{
			string recv__ = this.id;
			return recv__;
		}
		public virtual string m()
		{
			string recv__ = this.name;
			return recv__;
		}
		public virtual ERR Tq()
		{
			ERR recv__ = null;
			return recv__;
		}
		public string C()
		{
			ERR reference = this.Tq();
			return ((reference != null)?reference.s():null);
		}
		public string o()
		{
			TTJ returning__ = new TTJ();
			ERR reference = this.Tq();
			if(reference != null)
			{
				returning__.MG(reference.v());
			}
			// The dot is added only when the reference wrote some text. For example, reference
			// text "t" with id "c" gives "t.c", and a null reference gives just "c".
			if(returning__.m() > 0)
			{
				returning__.MG(".");
			}
			if(this.r() != null)
			{
				returning__.MG(this.r());
			}
			else if(this.m() != null)
			{
				returning__.MG(this.m());
			}
			return returning__.ToString();
		}
		public virtual EvT Te()
		{
			EvT recv__ = null;
			return recv__;
		}
		public virtual bool TN()
		{
			bool recv__ = false;
			return recv__;
		}
		public virtual bool Tw()
		{
			bool recv__ = true;
			return recv__;
		}
		public virtual EpY i()
		{
			EpY recv__ = EpY.E();
			EvT reference = this.Te();
			if(reference != null)
			{
				recv__ = reference.TR();
			}
			return recv__;
		}
		public virtual EvT Ty()
		{
			EvT recv__ = null;
			return recv__;
		}
		/// <summary>
		/// True only when the id and the name are both set and differ, as with id "a" and name "b".
		/// Equal values or a missing value give false.
		/// </summary>
		public virtual bool Tx()
		{
			bool returning__ = false;
			if(this.r() != null && this.m() != null)
			{
				if(this.r().Equals(this.m()))
				{
					returning__ = false;
				}
				else
				{
					returning__ = true;
				}
			}
			return returning__;
		}
		public EvY b()
		{
			return this.metadata;
		}
		public void v(EvY value)
		{
			this.metadata = value;
		}
		public void BZ(EIx visitor)
		{
			visitor.SA(this);
		}
		/// <summary>
		/// Only the metadata reference is carried over, because id and name are readonly and set in
		/// the constructor.
		/// </summary>
		protected override void Sx(EvT source)
		{
			EvW referencing = (EvW)source;
			this.metadata = referencing.metadata;
		}
    }
}
