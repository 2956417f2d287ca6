/*
 * Remembers the page size a REST query should request next, with two bounds and a done flag; the
 * query operations keep one per query in the state store and use it to search for the largest page
 * the server accepts after a 413 error.
 */
using MelmeTro;
using MelmeTro.ADO.SF;

namespace ExcelServices.ADO
{
 internal sealed class ExcelServicesPaginationState : State
 {
      private int previousPage = 0;
      /// <summary>
      /// -1 means the bound has not been set yet.
      /// </summary>
      private int max = -1;
      private int min = -1;
      private bool previousIsValid = false;
      
      public ExcelServicesPaginationState(int pPage) 
      {
           this.previousPage = pPage;
      }

      //public getters
      public int getPageSize() 
      {
           return this.previousPage;
      }

      public int GetPoint2() 
      {
           return this.max;
      }

      public int GetPoint1() 
      {
           return this.min;
      }

      public bool IsValid() 
      {
           return this.previousIsValid;
      }
      //setters
      public void setPageSize(int pPage) 
      {
           this.previousPage = pPage;
      }

      public void SetPoint2(int max) 
      {
           this.max = max;
      }

      public void SetPoint1(int min) 
      {
           this.min = min;
      }

      public void SetValid(bool valid) 
      {
           this.previousIsValid = valid;
      }

        public new void Close()  
        {
        }
 }
}
