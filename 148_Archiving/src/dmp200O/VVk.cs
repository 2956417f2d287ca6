/*
 * Keeps a cloned object identifier together with the parameters copied in from the list given to
 * F, and answers whether another identifier names the same object.
 */
namespace dmp200O
{
	internal sealed class VVk
	{
	   private IAP<VVB> parameters = new IAP<VVB>();
	   private OLe identifier;

	   public int F(OLe name, IAP<VVB> items)
	   {
		  bool hasItems = items != null;
		  if (hasItems)
		  {
			 for (int index = 0; index < items.j(); index++)
			 {
				this.parameters.Add(items.T(index));
			 }
		  }

		  this.identifier = (OLe)name.en();
		  int result = 0;
		  return result;
	   }

	   /// <summary>
	   /// The G() part is compared only when the stored identifier has one; the T() part must
	   /// always match.
	   /// </summary>
	   public bool N(OLe name)
	   {
		  bool result;
		  string schema = this.identifier.G();
		  bool check = schema != null;
		  if (check)
		  {
			 check = IPN.E(schema, name.G());
			 if (!check)
			 {
				result = false;
				return result;
			 }
		  }

		  string objectName = this.identifier.T();
		  result = IPN.E(objectName, name.T());
		  return result;
	   }

	   public IAP<VVB> O()
	   {
		  IAP<VVB> result = this.parameters;
		  return result;
	   }
	}
}
