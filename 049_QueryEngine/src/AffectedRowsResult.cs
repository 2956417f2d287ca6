/*
 * Row-set decorator that only reports a row count given at construction, which GetAffectedRows
 * returns.
 */
using System;

using QueryEngine;

namespace QueryEngine {
	internal sealed class AffectedRowsResult: 
			RowSetDecorator {

		//
		// Constructors
		//
		public AffectedRowsResult(Int32 rowCount) 	{
			m_rowCount = rowCount;
		}

		//
		// Methods
		//
		public override Int32 GetAffectedRows() {
			Int32 result = m_rowCount;
			return (result);
		}

		//
		// Fields
		//
		private Int32     m_rowCount = 0;
	}
}
