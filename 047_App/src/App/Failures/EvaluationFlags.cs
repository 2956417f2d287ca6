/*
 * Carries two switches for one evaluation. Strict mode, on by default, makes CellReference return
 * a cell's value instead of a range. Ignoring errors, off by default, lets RangeReference skip its
 * circular check.
 */
using System.Windows.Forms;



namespace App.Failures

{
	internal class EvaluationFlags
	{
		
		private bool strictMode = true;
		
		private bool ignoringErrors = false;
		
		public bool IsStrictMode()
		{
			return strictMode;
		}
		
		public void SetStrictMode(bool value)
		{
			
			strictMode = value;
		}
		
		public bool IsIgnoringErrors()
		{
			return ignoringErrors;
		}
		
		public void SetIgnoringErrors(bool value)
		{
			
			ignoringErrors = value;
		}
	}
}
