namespace belmelia
{
	/// <summary>Executes a Exchange query.</summary>
	internal class QYQ : Yl
	{
		/// <summary>Executes the query.</summary>
		/// <param name="context">The execution context.</param>
		public void Wf(QQU context)
		{
			er connection = (er)context.Ox("connection");
			HQA stateStore = (HQA)context.Ox("statestore");
			HTM iterator = (HTM)stateStore.gf("ITERATOR");
			int pageSize = rH.DA(connection.aI("PageSize"), 1000);
			Yl command = this.e();
			bool useIterator = command is QYl && ((QYl)command).w(context);
			QdM parameters = context.mU();
			rH.sr(context.mT(), parameters, false);
			if (!useIterator)
			{
				parameters.gx("RSBITERATOR_IN_USE", "false");
				context.gJ(command, context.mT());
			}
			else
			{
				if (iterator == null)
				{
					parameters.gx("RSBITERATOR_IN_USE", "true");
					parameters.gx("rows@next", null);
					iterator = new HTM();
					iterator.U = context.gU(command, parameters);
					iterator.U.BQ(pageSize * 5);
					iterator.U.BO(1);
					iterator.U.BB(rH.DA(connection.aI("Timeout"), 120));
					stateStore.Iy("ITERATOR", iterator);
				}
				QYQ.ReadPage(iterator.U, context, pageSize);
			}
		}
		/// <summary>Gets a command used to execute the query.</summary>
		/// <returns>A pipeline-independent command.</returns>
		protected internal virtual Yl e()
		{
			Yl command = new QYv();
			return command;
		}
		/// <summary>Called after execution of the query.</summary>
		/// <returns>Any status message.</returns>
		public string WI()
		{
			string message = null;
			return message;
		}
		/// <summary>Returns a subset of the collection's entities.</summary>
		/// <param name="results">The results being iterated.</param>
		/// <param name="context">The execution context.</param>
		/// <param name="pageSize">The maximum number of rows to return.</param>
		private static void ReadPage(QdN results, QQU context, int pageSize)
		{
			int count = 0;
			OW error = null;
			try
			{
				while (results.mQ() && count < pageSize)
				{
					count++;
					QdM row = results.mO();
					if (count == pageSize && rH.Le(row.BI("rows@next")))
					{
						row.gx("rows@next", "ITERATOR:" + rH.u());
					}
					if (row.mv())
					{
						context.mI().Bg(true);
						context.mI().BS(row.mE());
						context.mI().Bd(row.mR());
					}
					else
					{
						rH.sr(row, context.mI(), false);
					}
					context.mW();
				}
			}
			catch (OW ex)
			{
				error = ex;
			}
			if ((count < pageSize) || (error != null))
			{
				results.mm();
				HQA stateStore = (HQA)context.Ox("statestore");
				stateStore.gJ("ITERATOR");
				if (error != null)
				{
					throw error;
				}
			}
		}
		
	}
}
