/*
 * Abstract base for response-processing operations: decoded characters arrive through WV and fB
 * finishes the work. The constructors store the context and call Tg before any derived constructor
 * body runs, then call fu when initialize is true. The static S factory picks a subclass from a
 * JYX value, and c maps an instance back to its JYX value. Instance S loads path mappings and
 * repeat-element lists from the JYY stored under "OpSettings", or from the context inputs when
 * there is none.
 */
using System.Collections;
using System.Collections.Generic;

namespace dwo240f
{
	internal abstract class JYA
	{
		public MelmeTro.RSBContext j;
		public JAC s = new JAC();
		public JAC X = new JAC();
		public JAC die = new JAC();
		public gEA<string> dif = new gEA<string>();
		public gEA<string> G = new gEA<string>();
		public WJ T;
		/// <summary>
		/// JYL.TW reads this: when T is null and Q is 0 or 1, the response status is checked.
		/// </summary>
		protected internal int Q;

		public JYA()
		{
		}

		public JYA(MelmeTro.RSBContext context) : this(context, true)
		{
		}
		/// <summary>
		/// Tg runs here, so overrides see their own field initializers but not values set in their
		/// constructor bodies.
		/// </summary>
		public JYA(MelmeTro.RSBContext context, bool initialize)
		{
			j = context;
			Tg(context);
			if (initialize)
			{
				fu();
			}
		}

		public abstract void Ts(string contentType);
		public abstract void Tg(MelmeTro.RSBContext context);
		public abstract void TD(object handler);
		public abstract void fu();
		public abstract void WV(char[] buffer, int offset, int count);
		public abstract void fB();

		/// <summary>
		/// Creates the WJ held in T; JYL.TW checks its Q result for a parse error.
		/// </summary>
		public virtual void fM()
		{
			T = new WJ(j);
		}

		public JYX c()
		{
			JYX type;
			if (this is JYP)
			{
				type = JYX.select;
			}
			else if (this is JYC)
			{
				type = JYX.insert;
			}
			else if (this is JYI)
			{
				type = JYX.update;
			}
			else if (this is JYT)
			{
				type = JYX.delete;
			}
			else if (this is JXW)
			{
				type = JYX.listviews;
			}
			else if (this is JXO)
			{
				type = JYX.listtables;
			}
			else if (this is JXq)
			{
				type = JYX.listcolumns;
			}
			else if (this is JXE)
			{
				type = JYX.listfunctions;
			}
			else if (this is JXA)
			{
				type = JYX.listindices;
			}
			else if (this is JYM)
			{
				type = JYX.copytofile;
			}
			else if (this is JYq)
			{
				type = JYX.parsecsv;
			}
			else
			{
				type = JYX.rawrequest;
			}
			return type;
		}

		public void S(MelmeTro.RSBContext context)
		{
			JYY settings = (JYY) (context.GetObject("OpSettings"));

			if (settings == null)
			{
				n(context);
				return;
			}

			s.Q((System.Collections.Hashtable)settings.n());
			X.Q((System.Collections.Hashtable)settings.p());
			dif.l((ICollection<string>)settings.t());
			G.l((ICollection<string>)settings.l());
			die.Q((System.Collections.Hashtable)settings.H());
		}

		public static JYA S(JYX type, MelmeTro.RSBContext context)
		{
			JYA operation;
			if (type == JYX.select)
			{
				operation = new JYP(context);
			}
			else if (type == JYX.delete)
			{
				operation = new JYT(context);
			}
			else if (type == JYX.insert)
			{
				operation = new JYC(context);
			}
			else if (type == JYX.update)
			{
				operation = new JYI(context);
			}
			else if (type == JYX.execute)
			{
				operation = new JYf(context);
			}
			else if (type == JYX.listtables)
			{
				operation = new JXO(context);
			}
			else if (type == JYX.listviews)
			{
				operation = new JXW(context);
			}
			else if (type == JYX.copytofile)
			{
				// When the "append" input is absent, LA.LS is given true as its default.
				operation = new JYM(context, context.GetInput("filepath"), LA.LS(context.GetInput("append"), true));
			}
			else if (type == JYX.parsecsv)
			{
				operation = new JYq(context, null);
			}
			else
			{
				operation = new JYh(context);
			}
			return operation;
		}

		/// <summary>
		/// In each loop the count comes from the name input, and the i-th name is paired with the
		/// i-th path. For example, aggregatename[1] is stored with aggregatepath[1].
		/// </summary>
		public void n(MelmeTro.RSBContext context)
		{
			for (int i = 0; i < context.GetInputCount("aggregatename"); i++)
			{
				s.j(context.GetInput("aggregatepath", i), context.GetInput("aggregatename", i));
			}
			for (int i = 0; i < context.GetInputCount("elementname"); i++)
			{
				X.j(context.GetInput("elementpath", i), context.GetInput("elementname", i));
			}
			for (int i = 0; i < context.GetInputCount("repeatelementxpath"); i++)
			{
				dif.Add(context.GetInput("repeatelementxpath", i));
			}
			for (int i = 0; i < context.GetInputCount("subrepeatelement"); i++)
			{
				G.Add(context.GetInput("subrepeatelement", i));
			}
			for (int i = 0; i < context.GetInputCount("delimitedname"); i++)
			{
				die.j(context.GetInput("delimitedpath", i), context.GetInput("delimitedname", i));
			}
		}

		public virtual string fN()
		{
			string value = null;
			return value;
		}
	}
}
