/*
 * Registers a client side paging variant built from the provider defaults with ClientSidePaging
 * on. The variant is picked only when the UseClientSidePaging property reads true; otherwise, or
 * if reading the property throws, the name serversidepaging is returned.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  // Chooses between client side and server side paging
  class PagingVariants : ProviderVariants {
    public override void RegisterVariants() {
      ProviderAttributes attributes = new ProviderAttributes();
      ProviderFactory.Init(attributes);
      attributes.Set(AttributeKey.ClientSidePaging, true);
      this.AddVariant("clientsidepaging", attributes);
    }

    protected internal override string GetVariantName() {
      try {
        if (Tools.ToBool(GetConnection().GetPropertyString("UseClientSidePaging"), false)) {
          return "clientsidepaging";
        }
      }
      catch (Exception) {
      }
      return "serversidepaging";
    }
  }
}
