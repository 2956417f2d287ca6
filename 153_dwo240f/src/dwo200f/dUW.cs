/*
 * Holds a single static base address for the Google Cloud Storage buckets API.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class dUW
  {
    public dUW()
    {
    }

    public static string I = "https://storage.googleapis.com/storage/v1/b" ;
  }
}
