/*
 * Holds three strings set once by the constructor, with a shallow clone and a getter for the
 * third.
 */
using System;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  internal sealed class StringTriple: ICloneable {
    #region Fields (3)

    private String third = "";
    private String first = "";
    private String second = "";

    #endregion Fields

    #region Constructors (2)

    /// <summary>
    /// The parameterless form gives three empty strings.
    /// </summary>
    public StringTriple(): this("","","") {}

    /// <summary>Full Constructor</summary>
    public StringTriple(String firstText, String secondText, String thirdText) {
      third = thirdText;
      this.first=firstText;
      second=secondText;
    }

    #endregion Constructors

    #region Methods (2)

    // Public Methods (2) 

    /// <summary>Make a clone (copy) of this instance.</summary>
    public Object Clone () {
      // MemberwiseClone copies the three references; strings are immutable, so the copy cannot
      // change the original.
      return this.MemberwiseClone();
    }

    /// <summary>Get the third string.</summary>
    public String GetThirdText() {
      return third;
    }
    #endregion Methods
  }
}
