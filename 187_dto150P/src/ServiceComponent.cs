/*
 * Empty internal class with only a public parameterless constructor and no state.
 */
namespace dto150P
{
  internal class ServiceComponent
   {
     public ServiceComponent()
     {
     }
   }
}
