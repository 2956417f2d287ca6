/*
 * Holds nine Stage objects and an int counter. Each getter returns its stage's j result, Reset
 * calls F on every stage and zeroes the counter, and Clone makes a shallow copy whose stages are
 * shared with the source.
 */
using System;

namespace App.Interop
{
  internal sealed class StageBatch : ICloneable
  {
    /// <summary>
    /// These private fields are only assigned here, so the getters and Reset always find a Stage in
    /// them.
    /// </summary>
    private Stage first = new Stage();
    private Stage second = new Stage();
    private Stage third = new Stage();
    private Stage fourth = new Stage();
    /// <summary>
    /// Starts at zero, and Reset sets it back to zero.
    /// </summary>
    private int counter;
    private Stage fifth = new Stage();
    private Stage sixth = new Stage();
    private Stage seventh = new Stage();
    private Stage eighth = new Stage();
    private Stage ninth = new Stage();

    /// <summary>
    /// Calls F on the stages in field order, first through ninth.
    /// </summary>
    public void Reset()
        {
          first.F();
          second.F();
          third.F();
          fourth.F();
          counter = 0;
          fifth.F();
          sixth.F();
          seventh.F();
          eighth.F();
          ninth.F();
        }

        public string GetFirstStageText()
        {
          string value = first.j();
          return value;
        }

        public string GetSecondStageText()
        {
          string value = second.j();
          return value;
        }

        public string GetThirdStageText()
        {
          string value = third.j();
          return value;
        }

        public string GetFourthStageText()
        {
          string value = fourth.j();
          return value;
        }

        public int GetCounter()
        {
          int value = counter;
          return value;
        }

        public string GetFifthStageText()
        {
          string value = fifth.j();
          return value;
        }

        public string GetSixthStageText()
        {
          string value = sixth.j();
          return value;
        }

        public string GetSeventhStageText()
        {
          string value = seventh.j();
          return value;
        }

        public string GetEighthStageText()
        {
          string value = eighth.j();
          return value;
        }

        public string GetNinthStageText()
        {
          string value = ninth.j();
          return value;
        }

        /// <summary>
        /// The copy gets its own counter value but refers to the same nine Stage objects, so Reset
        /// on either batch calls F on the stages of both.
        /// </summary>
        public object Clone()
        {
          object copy = MemberwiseClone();
          return copy;
        }
  }
}
