/*
 * Base class for one step of a window: a value holder with an id taken from a static counter,
 * which can be marked completed and by default exposes only itself as a derived window.
 */
namespace DataProvider {
////////////////////////////////////////////////////////////////////////////////
// class WindowStep

internal abstract class WindowStep: ValueHolder2 , IDerivedElement , IElement
{
  private bool completed = false;

  /// <summary>
  /// Ids come from a static counter shared by all steps and starting at 0.
  /// </summary>
  public WindowStep() : base(nextId++, 11, false)
  {

  }//WindowStep()//

  public virtual IDerivedElement GetWindowAt(int pOrdinal)
  {
    var retVal = ((pOrdinal > 0) ? (IDerivedElement)null : this);
    return retVal;
  }

  public virtual int GetDerivedCount()
  {
    int retVal = 1;
    return retVal;
  }

  /// <summary>
  /// True once MarkCompleted has run; HoppingWindowState uses it to avoid linking to a finished
  /// window.
  /// </summary>
  public bool IsDerivedBase()
  {
    var result = completed;
    return result;
  }//IsDerivedBase()//

  public virtual void MarkCompleted()
  {
    completed = true;
  }//MarkCompleted()//

  static int nextId=0;
}//abstract class WindowStep//

}//namespace//
