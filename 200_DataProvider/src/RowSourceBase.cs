/*
 * Base for expression-list nodes whose rows come from a ResultSet opened by a subclass. Prepare
 * stores the context, releases any open cursor, calls OnBind, then creates the descriptors and a
 * fallback row of null literals, one per descriptor. Each Wrap opens the cursor lazily through
 * OpenCursor and tests it with Ri(). It returns a RowValueExpr filled column by column through
 * ReadValue, or the shared fallback row when there is no cursor or no further row. Reset releases
 * the cursor, so the next Wrap reopens it.
 */
namespace DataProvider {
	using System.Data.SqlTypes;
	
	/// <summary>
	/// Base class for nodes whose rows are read from a result set cursor.
	/// </summary>
	internal abstract class RowSourceBase: ExprListNode, IResolver, IBaseNode {
		/// <summary>
		/// Built once in EnsureDescriptors; every Wrap without a current row returns this same
		/// instance.
		/// </summary>
		private IRowValueRef emptyRow;
		private ResultSet cursor;
		private ICompilationContext context;
		private ConnectionSettings5[] descriptors;
		
		protected abstract void OnBind(ICompilationContext compilationContext);
		protected abstract ResultSet OpenCursor(IChildCollection row);
		protected abstract ConnectionSettings5[] CreateDescriptors();
		protected abstract IElement ReadValue(ResultSet resultSet, int index);

		/// <summary>
		/// Initializes a new instance of the RowSourceBase class.
		/// </summary>
		/// <param name="name">The name of the node.</param>
		/// <param name="parent">The parent expression.</param>
		protected RowSourceBase(string name, IExpression parent): base(name, parent) {
			}
			
		private void Rebind(ICompilationContext compilationContext) {
			ReleaseCursor();
			OnBind(compilationContext);
		}

		private void EnsureCursor(IChildCollection row) {
			if (cursor == null) {
				// OpenCursor may return null. Wrap then returns the fallback row, and the next
				// Wrap tries to open the cursor again.
				cursor = OpenCursor(row);
			}
		}
		
		protected void ReleaseCursor() {
			if (cursor != null) {
				cursor.RP();
			}
			// The field is cleared even when there was no cursor, so EnsureCursor reopens it on
			// the next Wrap.
			cursor = null;
		}
		
		private void EnsureDescriptors() {
			if (descriptors == null) {
				descriptors = CreateDescriptors();
			}
			
			// This must follow descriptor creation because its width is descriptors.Length; three
			// descriptors give three NullLiteral items.
			if (emptyRow == null) {
				emptyRow = new SelectRowValue(GetText(), context);
				for (int i = 0; i < descriptors.Length; ++i) {
					emptyRow.AddItem(LiteralValue.NullLiteral);
				}
			}
		}
		
		private RowValueExpr ReadRow() {
			RowValueExpr sequence = new RowValueExpr(GetText(), null, context);

			// The column count comes from the cursor's Rf(), not from the descriptors.
			for (int i = 0; i < cursor.Rf(); ++i) {
				IElement expression = this.ReadValue(cursor, i);
				sequence.AddItem(expression);
			}

			return sequence;
		}

		protected ExprListNode GetSourceRow(IChildCollection row) {
			ExprListNode wrapped = (ExprListNode)base.Wrap(row);
			return wrapped;
		}
		
		protected IExpression[] GetChildSources() {
			IExpression[] arguments = base.GetArguments();
			return arguments;
		}

		protected ConnectionSettings5[] GetDescriptors() {
			ConnectionSettings5[] result = this.descriptors;
			return result;
		}


		#region IBaseNode members
		/// <summary>
		/// Binds the node to the compilation context and prepares its column descriptors.
		/// </summary>
		/// <param name="compilationContext"></param>
		public override void Prepare(ICompilationContext compilationContext) {
			context = compilationContext;
			base.Prepare(compilationContext);
			Rebind(compilationContext);
			EnsureDescriptors();
		}

		/// <summary>
		/// Returns the current row of the cursor, or an empty row when the cursor is exhausted.
		/// </summary>
		/// <param name="row"></param>
		public override IElement Wrap(IChildCollection row) {
			EnsureCursor(row);
			
			IElement result;
			if (cursor == null) {
				result = emptyRow;
			} else if (!cursor.Ri()) {
				ReleaseCursor();
				result = emptyRow;
			} else {
				result = ReadRow();
			}

			return result;
		}
		
		public override void Reset() {
			ReleaseCursor();
			base.Reset();
		}
		
		public override IExpression[] GetArguments() {
			// One entry per descriptor, each being this node. descriptors is only set during
			// Prepare, which must therefore have run.
			int i = descriptors.Length;
			IExpression[] arguments = new IExpression[i];
			while (--i >= 0) {
				arguments[i] = this;
			}
			
			return arguments;
		}
		
		public override ConnectionSettings5 GetRange(int position, int index) {
			// An index outside the descriptors gets fallback settings built from this node's kind
			// (an empty string when it is null), its text and its label.
			if (index < 0 || index >= descriptors.Length) {
				string kind = GetKind();
				if (kind == null) {
					kind = "";
				}
				ConnectionSettings5 settings = new ExtendedSettings(position, "", "", kind, kind, GetText(), GetLabel(), 13, 0, aw(), 0, 0, false, false, false, true, true, false, false, null, null, null);
				return settings;
			} else {
				ConnectionSettings5 descriptor = descriptors[index];
				ConnectionSettings5 result = ExtendedSettings.FromSettings(position, descriptor.GetUsername(), descriptor.GetDisplayName(), descriptor.GetPassword(), descriptor.GetUnitName(), descriptor);
				return result;
			}
		}
		#endregion


	}
}
