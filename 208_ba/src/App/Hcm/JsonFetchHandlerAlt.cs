/*
 * Subclass of JsonFetchHandler that adds no members of its own.
 */
namespace App.Hcm {
  internal class JsonFetchHandlerAlt : JsonFetchHandler {
  }
}
