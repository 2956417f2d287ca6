/*
 * Describes a multipart/form-data body: its content type, a fixed boundary string and an OGI list
 * of hY.F parts.
 */
namespace fi240Q {
internal partial class hY { private string contentType = "multipart/form-data";

 private string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";

 private OGI<hY.F> parts = new OGI<hY.F>();

 public hY() { } } }
