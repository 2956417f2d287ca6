namespace dlo150p
{
	/// <summary>
	/// Represents a rsb:else tag.
	/// </summary>
	internal sealed class CJf : Cot
	{
		/// <summary>
		/// The parent element must be a CJm, Chl, Can or Ceu node and carry no attributes; the
		/// constructor throws otherwise.
		/// </summary>
		private Cxe element;

		/// <summary>
		/// Creates a new CJf object.
		/// </summary>
		/// <param name="parent"> The parent element.</param>
		public CJf(Cxe parent)
		{
			element = parent;

			ChG.S(element.t());

			if ((!(element.t().N is CJm) && (!(element.t().N is Chl)) && (!(element.t().N is Can)) && (!(element.t().N is Ceu))))
				throw new Cad("rsb:else", "rsb:else can not be used here.",element);

			if (parent.cpf != null && parent.cpf.t() != 0)
				throw new Cad("rsb:else", "rsb:else should not have any attributes.", element);
		}
		
		/// <summary>
		/// Executes all the children given the specified context.
		/// </summary>
		/// <param name="uriThread">The rsb thread.</param>
		public void jO(ChJ uriThread)
        {
			// The thread is updated before the children run in order, and children without a node
			// are skipped.
			uriThread.D();
			uriThread.@is(element.B);
            ObjectList childrenList = (ObjectList)element.w();
            ListEnumerator enumObject = childrenList.L();
            while (enumObject.jW())
            {
                Cxe tmp = (Cxe)enumObject.ji();

                Cot tmpNode = (Cot)tmp.N;
                if (tmpNode != null)
                    tmpNode.jO(uriThread);

            }
        }
	}
}
