/*
 * Translator whose result is one SqlQueryBuilder model, made when the base constructor calls
 * Initialize. Both translate paths hand that same model to the select builder, by SetModel or
 * AttachModel, and return it, so every call yields the same object.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal class SingleResultTranslator : TranslatorBase<IDocumentModel, IQueryContext>
	{
		private IDocumentModel result;

		internal SingleResultTranslator(IQueryContext context) : base(context)
		{
		}

		protected override void Initialize(IQueryContext context)
		{
			// This runs from the base constructor, before this class's constructor body, and the
			// model starts marked not dirty.
			result = new SqlQueryBuilder(context);
			MarkDirty(false);
		}

		public override IDocumentModel GetResult()
		{
			IDocumentModel model = result;
			return model;
		}

		private void MarkDirty(bool dirty)
		{
			GetResult().SetDirty(dirty);
		}

		protected override IDocumentModel TranslateSource(IHandlerSet<IQueryContext> handlers, IQueryContext context)
		{
			IDocumentModel model;
			// The type test and the cast both use IQueryContext.
			if (handlers is SelectBuilderBase<IQueryContext>)
			{
				((SelectBuilderBase<IQueryContext>)handlers).SetModel(GetResult());
			}
			model = GetResult();
			return model;
		}

		protected override IDocumentModel TranslateExpr(SelectBuilderBase<IQueryContext> builder, IQueryContext context)
		{
			builder.AttachModel(GetResult());
			IDocumentModel model = GetResult();
			return model;
		}
	}
}
