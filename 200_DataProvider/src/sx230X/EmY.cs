namespace sx230X
{
   using sx500X;
   
   /// <summary>
   /// Class to handle pseudo names.
   /// Table name can be removed.
   /// </summary>
   internal sealed class EmY : pZ
   {
      /// <summary>
      /// True if plain column references are kept for the first action.
      /// </summary>
      private bool removeDerived = false;
      
      public EmY(bool de)
      {
         removeDerived = de;
      }
      
      /// <summary>
      /// Removes qualification levels for elements not belonging to this query.
      /// </summary>
      /// <param name="tbq">Referring table or table alias.</param>
      /// <param name="ao">Action source.</param>
      /// <returns>New table qualification</returns>
      public ERR eI(
            ERR tbq,
            EpF ao
      )
      {
	      // A table alias keeps all four parts of the qualification.
	      if(ao == EpF.TableAlias)
	      {
		      return new ERR(tbq.m(), tbq.r(), tbq.s(), tbq.E());
	      }
	      else if(ao == EpF.Table)
	      {
		      // The table case keeps only E and o, dropping the alias part.
		      return new ERR(tbq.E(), tbq.o()); // remove table alias part
	      }
	      else if(ao == EpF.ColumUnqualification)
	      {
		      return new ERR(tbq.Q(), tbq.E());
	      }
	      else if(ao == EpF.UpperQualification)
	      {
		      return new ERR(tbq.m(), tbq.r(), tbq.s(), tbq.E()); // pseudo elements
	      }
	      return new ERR(tbq.s(), tbq.E());// normal reference
      }
      
      /// <summary>
      /// Determines whether a qualified element is to be removed.
      /// </summary>
      /// <param name="tbq">Table Qualification, column qualifier.</param>
      /// <param name="ao">Action source.</param>
      /// <returns>True if qualified element is to be removed.</returns>
      public bool eD(
            ERR tbq,
            EpF ao
      )
      {
         // A plain column under a Table action is never removed, but only when removeDerived is
         // set.
         if(((EpF.Table == ao)) && removeDerived && IsPlainColumn(tbq.E()))
         {
            return false;
         }
         else if(ao == EpF.EnterColumnAction)
         {
            return false;
         }
         else if((tbq.AH() && false == tbq.Ao()))
         {
            return false;
         }
         return true;
      }
      
      /// <summary>
      /// Determines whether a plain column reference is kept.
      /// </summary>
      /// <param name="tbq">Table Qualification, column qualifier.</param>
      /// <param name="ao">Action source.</param>
      /// <returns>True if the reference is kept.</returns>
      public bool eJ(
            ERR tbq,
            EpF ao
      )
      {
         if(((EpF.Table == ao)) && removeDerived && IsPlainColumn(tbq.E()))
         {
            return true;
         }
         return false;
      }
      
      private static bool IsPlainColumn(string s)
      {
         // only pure column references will do
         return EmB.m(s) == false;
      }
   }
}
