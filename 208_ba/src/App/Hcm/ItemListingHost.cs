/*
 * Subclass of ItemListing that adds no members of its own.
 */
namespace App.Hcm {
  internal class ItemListingHost : ItemListing {
  }
}
