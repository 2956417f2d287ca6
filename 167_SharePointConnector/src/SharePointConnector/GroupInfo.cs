/*
 * Holds the values for one directory group as text builders plus an owner-type number;
 * DirectoryService fills it by index and reads it when building group requests.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class GroupInfo {
      /// <summary>
      /// Owner type 0 is the default, which DirectoryService sends as "User"; any other value
      /// becomes "Group".
      /// </summary>
      public GroupInfo() {
         this.ownerType = 0;
         return;
      }
    
      public string GetDefaultUserLoginName() {
         string value = this.defaultUserLoginName.t();
         return value;
      }
    
      public string GetDescription() {
         string value = this.description.t();
         return value;
      }
    
      public string GetGroupName() {
         string value = this.groupName.t();
         return value;
      }
    
      public string GetOwnerIdentifier() {
         string value = this.ownerIdentifier.t();
         return value;
      }
    
      /// <summary>
      /// The new name is only used by UpdateGroupInfo; when it has length 0, the current group name
      /// is sent unchanged.
      /// </summary>
      public string GetNewGroupName() {
         string value = this.newGroupName.t();
         return value;
      }
    
      public int GetOwnerType() {
         int value = this.ownerType;
         return value;
      }
    
      public void SetDefaultUserLoginName(string value) {
         this.defaultUserLoginName.M(value);
         return;
      }
    
      public void SetDescription(string value) {
         this.description.M(value);
         return;
      }
    
      public void SetGroupName(string value) {
         this.groupName.M(value);
         return;
      }
    
      public void SetOwnerIdentifier(string value) {
         this.ownerIdentifier.M(value);
         return;
      }
    
      public void SetNewGroupName(string value) {
         this.newGroupName.M(value);
         return;
      }
    
      /// <summary>
      /// The value is stored as given; no range is enforced.
      /// </summary>
      public void SetOwnerType(int value) {
         this.ownerType = value;
         return;
      }
      
      private int ownerType;
      /// <summary>
      /// Every builder is created with the object, so the getters never run against a missing
      /// builder.
      /// </summary>
      private TextBuilder defaultUserLoginName = new TextBuilder();
      private TextBuilder description = new TextBuilder();
      private TextBuilder groupName = new TextBuilder();
      private TextBuilder ownerIdentifier = new TextBuilder();
      private TextBuilder newGroupName = new TextBuilder();
   }

}
