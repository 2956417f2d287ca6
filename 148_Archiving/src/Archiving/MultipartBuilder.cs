/*
 * Declares the default multipart content type, a fixed boundary and an initially empty list of
 * parts.
 */
namespace Archiving
{
    internal partial class MultipartBuilder
    {
        private string contentType = "multipart/form-data";
        private string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
        private ItemList2<MultipartBuilder.R> parts = new ItemList2<MultipartBuilder.R>();
    }
}
