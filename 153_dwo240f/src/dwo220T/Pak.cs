/*
 * Collects the operands that a WHERE clause compares, prepares them, binds them to a row and puts
 * them in place of matching column references in expressions. F must run before y: it builds the
 * lookup map keyed by lowercase label and qualifier and calls PX on each operand. y then walks the
 * given expressions and swaps each matching leaf for its registered operand. U hands every operand
 * the row it will read from.
 */
using System;

namespace dwo220T
{
	/** Holds the operands that are compared in the WHERE clause
	* and substitutes them into expressions.
	*/
	class Pak {
        /// <summary>
        /// The list given to the constructor; G returns this same list.
        /// </summary>
        private gCx<Pog> operands;

        private Pox operandMap;
        /**
	 * @param eqOperands operands that are to be compared in WHERE cl
	 */
	public Pak (gCx<Pog> eqOperands) {
		this.operands = eqOperands;
	}

	/// <summary>
	/// Walks depth first: a node whose Bg() is non-null has its children visited, and any other
	/// node is treated as a leaf and looked up by its lowercase label and qualifier.
	/// </summary>
	private void Replace(PWn expression)
	{
	    bool hasChildren = expression.Bg() != null;
	    if (hasChildren)
	    {
	        Pkx<PWk> enumerator = expression.Bg().Q();
	        try
	        {
	            while (enumerator.MoveNext())
	            {
	                PWk child = enumerator.Current;
	                Replace(child);
	            }
	        }
	        finally
	        {
	            if (enumerator != null)
	            {
	                ((IDisposable)enumerator).Dispose();
	            }
	        }
	    }
	    else
	    {
	        PWk operand = operandMap.e(expression);
	        // The swap needs a registered operand, a parent to perform it, and a leaf that is a
	        // PWk.
	        bool skip = operand == null || expression.BB() == null || !(expression is PWk);
	        if (!skip)
	        {
	            expression.BB().Ru((PWk)expression, operand);
	        }
	    }
	}


	public void F (Pat context)
	{
	    bool b1 = !(operandMap == null);
	    if (!b1)
	    {
	        operandMap = new Pox();
	    }
	    Pkx<Pog> enumerator = operands.Q();
	    try
	    {
	        while (enumerator.MoveNext())
	        {
	            Pog operand = enumerator.Current;
	            // Operands with equal label and qualifier share one key, so the later one replaces
	            // the earlier in the map.
	            operandMap.H(operand);
	            operand.PX(context);
	        }
	    }
	    finally
	    {
	        if (enumerator != null)
	        {
	            ((IDisposable)enumerator).Dispose();
	        }
	    }
	}

    public void U(Pag row)
    {
        bool b1 = !(operandMap == null);
        if (!b1)
        {
            operandMap = new Pox();
        }
        Pkx<Pog> enumerator = operands.Q();
        try
        {
            while (enumerator.MoveNext())
            {
                Pog operand = enumerator.Current;
                operand.Ei(row);
            }
        }
        finally
        {
            if (enumerator != null)
            {
                ((IDisposable)enumerator).Dispose();
            }
        }
    }
	public gCx<Pog> G () {
		gCx<Pog> title = this.operands;
		return title;
	}

	/** replaces column references in the given expressions
	* by the registered operands.
	* @param expressions where expressions.
    */
    public void y(gCx<PWn> expressions)
    {
        for (int index = 0; index < expressions.Pj(); index++)
        {
            PWn expression = expressions.wj(index);
            Replace(expression);
        }
    }
	}
}
