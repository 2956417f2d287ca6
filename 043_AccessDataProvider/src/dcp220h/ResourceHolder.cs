/*
 * Holds one public resource reference and lets callers release it.
 */
namespace dcp220h{
  internal class ResourceHolder:XKK{

    public void Release(){
      if (Resource != null)
      {
        Resource.kf();
        // Clearing the field makes a second Release call do nothing.
        Resource = null;
      }
    }

    public bgf Resource = null;

  }

}
