/*
 * Holds a drive id and a flag that the drive-schema code saves in the connection settings under
 * "PersonalDriveId". GetDriveId and IsPersonal return the two constructor values, and callers pass
 * HasDriveTarget as the flag.
 */
namespace ExcelOnline.Settings {
    using String = System.String;
    using Boolean = System.Boolean;

    internal sealed class DriveIdentifier : ObjectBase {
        private String id;
        private Boolean listingWithAPI;
        internal DriveIdentifier(String id, Boolean listingWithAPI) {
            this.id = id;
            this.listingWithAPI = listingWithAPI;
        }
        public string GetDriveId() {
            String id = this.id;
            return id;
        }

        public bool IsPersonal() {
            Boolean listingWithAPI = this.listingWithAPI;
            return listingWithAPI;
        }

        public void Reset() {
        }
    }
}
