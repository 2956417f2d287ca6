using System;
using System.IO;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Uploads local files or content as objects to a bucket.
	/// </summary>
	internal class WYU : sp {
		private dKl context;
		private Txg settings;

		#region Operation implementation

		public void yK(dKl operation) {
			this.context = operation;

      this.settings = context.GS();
      Ba.HI(context.Gx(), settings, false);


			RF connection = (RF)context.UF("connection");


			string aggregateName = "objectinformationaggregate";
			string aggregate = context.UI(aggregateName);
			string localFilePath = settings.MA("localfilepath");

			if (!Ba.ik(localFilePath)) {
				connection.P(ZE.o, "UploadObject");
			}

			int service = Ba.nu(settings.MA("ServiceProvider"), 0);
			if (service != 255) {
				region = WYE.W(context, settings);
				settings.BO("Region", region);
			};

			if (!Ba.ik(localFilePath)) {

				if (Ba.ik(aggregate)) {
					// perform this upload, and store the data
					this.UploadPath(localFilePath, settings.MA("access"));
				}
				else {
					QU rssRs;

				  try {
            rssRs = connection.wl().L(new ERR(aggregate));
				  }
				  catch (System.Exception ex) {
				    throw new Ug(ex);
				  }


				  int count = rssRs.yp();

				  if (count > 0) {

				    int accessIndex = rssRs.yy("access");
				    int pathIndex = rssRs.yy("localfilepath");
				    while (rssRs.yc()) {
				      // valid the local file path
				      if (!rssRs.yx(rssRs.yy("localfilepath"))) {
				        throw WcZ.Q("500", "Local file path is required.", new object[0]);
				      }
				      string access = rssRs.yO(accessIndex);
				      localFilePath = rssRs.yO(pathIndex);
				      this.UploadPath(localFilePath, access);
				    }

				  }
				}
			}
			else {
				// upload the content given in the input
				this.Upload(settings);
			}

		}

	  #endregion

		#region ISchemaOperation Members

		/// <summary>
		/// See interface.
		/// </summary>
		public string xJ() {
			string result = "";

			return result;
		}

		#endregion

    /// <summary>
    /// Accepts searched path and local file name(s) and passes it to UploadObject method.
    /// </summary>
    /// <param name="localFilePath">Searched path on user 's file system.</param>
    /// <param name="accessPolicy">Requested access policy.</param>
		private void UploadPath(string localFilePath, string accessPolicy) {
			settings.BO("AccessPolicy", Ba.nt(accessPolicy, "PRIVATE"));
			try {

				// Scan directory if any
				string[] array = Ba.r(localFilePath, "*.*");

				if (array.Length > 0) {

					foreach (string localFile in array) {

						if (this.region != null) {
							this.settings.BO("Region", this.region);
						}

						this.settings.BO("localfile", localFile);
						this.Upload(this.settings);

					  WEh.Q(this.settings, (RF)this.context.UF("connection"));

					}
				}
				else {
					this.settings.BO("localfile", localFilePath);
					this.Upload(this.settings);
				}
			}
			catch (System.IO.IOException ex) {
				throw new Ug((System.Exception)ex);
			}
		}

    /// <summary>
    /// Stores a single object in the AmazonS3 server bucket.
    /// </summary>
    /// <param name="values"></param>
    private void Upload(Txg values) {

			dsN tempByteArrayStream = null;
			TsN serverHandler = null;

			try {

				string folderPath = values.MA("FolderPath");
				string bucket = values.MA("Bucket");
				string localFile = values.MA("LocalFile");

				if (!Ba.ik(localFile)) {
				  RF connection = (RF)this.context.UF("connection");
				  connection.P(ZE.o, "UploadObject");
				}

				string objectName;
				if (!Ba.ik(localFile)) {
				  objectName = Ba.nt(values.MA("Object"), Ba.u(context, localFile));
        }
				else {
					try {
						if (!Ba.ik(values.MA("filename"))) {
              objectName = values.MA("filename");      
						}
						else {
							throw new Ug("FileName must be specified when inserting an object through the Content column.");
						}
					}
					catch (System.Exception ex) {
					  throw new Ug(ex);
					}
				}

				if (!Ba.ik(folderPath)) {
					folderPath = Ba.CD(folderPath, "\\", "/");
					if (folderPath.StartsWith("/")) {
						folderPath = TTh.i(folderPath, 1);
					}

					if (!folderPath.EndsWith("/")) {
						folderPath += "/";
					}

					objectName = folderPath + objectName;
				}

				string text = "s3://" + bucket + "/" + objectName;

				WxI pathResolver = new WxI(this.context, values, text);
				serverHandler = WxJ.h().h(pathResolver);

				// set up the item to export, insert a file entry straight into a stream.
				tempByteArrayStream = (Ba.ik(localFile)) ? (dsN)this.context.UF("stream:content") : (dsN)new TTg(localFile);

				serverHandler.SB(new WxN(pathResolver.a(), pathResolver.W(), Ba.m(pathResolver.W()), true), tempByteArrayStream);


				// set outputs
				this.context.Ol("Object", objectName);
				this.context.Ol("Bucket", bucket);
				this.context.Ol("Status", "success");

				// and return a rowist
				this.context.OT("Object '" + objectName + "' was created in the bucket: " + bucket, null);

			}
			catch (System.Exception ex) {
				throw new Ug(ex);
			}
			finally {
				try {
					if (tempByteArrayStream != null) {
						tempByteArrayStream.Gw();
					}
				}
				catch (System.Exception)
				{
				}

				if (serverHandler != null) {
					serverHandler.yK();
				}
			}

		}

    // private instance variables
    private string region = null;
	}
}
