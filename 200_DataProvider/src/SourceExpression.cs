namespace DataProvider
{
	///<summary>
	///This expression holds a statement and provides 
	///a method for fetching it.
	///</summary>
	internal sealed class SourceExpression : Expression {
		///<summary>
		///The statement held by this expression.
		///</summary>
		private readonly SelectStatement m_statement;
		
		///<summary>
		///Constructs a holder object with the 
		///given statement.
		///</summary>
		public SourceExpression( SelectStatement a_that ){
			// The statement may be null here, but Clone would then throw when it dereferences it.
			this.m_statement = a_that;
		}
		
		///<summary>
		///Gets the statement that this object holds.
		///</summary>
		public SelectStatement GetSource(){
			SelectStatement oRetVal = this.m_statement;
			return oRetVal;
		}

		///<summary>
		///Just say 'no'.
		///</summary>
		public override bool IsAggregate(){
			bool oRetVal = false;
			return oRetVal;
		}
		
		///<summary>
		///Returns the null value.
		///</summary>
		public override SqlValue GetEmptyValue(){
			SqlValue oRetVal = SqlValue.GetNullValue();
			return oRetVal;
		}

		///<summary>
		///Do a deep copy of this object by cloning the underlying statement.
		///</summary>
		public override object Clone( ){
			// Cloning the held statement makes the copy independent of the original for changes
			// made through the statement.
			object oRetVal = 
				new SourceExpression( (SelectStatement) this.m_statement.Clone( ) );
			
			return oRetVal;
		}

		/// <summary>
		/// Left empty because the only state is the statement, which Clone already handles.
		/// </summary>
		protected override void CopyFrom( Expression a_from ){
		}
	}
}
