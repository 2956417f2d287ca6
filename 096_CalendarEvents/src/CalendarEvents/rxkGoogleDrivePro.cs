/*
 * Exposes Google Drive operations and Google OAuth sign-in as command handlers that share one
 * pattern. GetDescription returns a markup description of the handler's inputs and outputs.
 * Execute reads inputs from a RequestContext and runs Configure before any input is handed to the
 * shared Connection. It then makes one remote call between LogRequest and a LogResponse placed in
 * a finally block, and writes outputs back to the request. DriveMessages supplies translated error
 * texts and builds the exception thrown when an upload has no data source. OAuthAuthenticate skips
 * Connection and drives a ConnectorSettings object through a JWT or a client-credential OAuth 2.0
 * exchange, then writes the resulting tokens as outputs.
 */
using System;


namespace CalendarEvents
{

	/// <summary>
	/// Deletes one permission; both ResourceId and PermissionId are passed to Connection as read,
	/// with no check in this method, so required-field handling rests on the caller or on
	/// Connection.
	/// </summary>
	class DeletePermission : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Permanently deletes a permission applied to a resource on the user&apos;s Google Drive.' >"); info.XG(InputSchema); info.XG("<input  name=PermissionId  desc='The Id of the permission to be deleted.' required='true\' />"); info.XG("<input  name=ResourceId    desc='The Id of the resource.' required='true\' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			Configure(request); Connection.aX(request.kJ("ResourceId")); Connection.Sz(request.kJ("PermissionId"));
			// The finally block makes LogResponse run even when the delete throws; the exception
			// still propagates, so the Success output below is skipped on failure.
			try
			{

				LogRequest("DeletePermission");
				Connection.uQ();

			}

			finally
			{

				LogResponse();

			}

			// Success is reported as TRUE only because execution reached this point; a failed call
			// surfaces as an exception, never as Success=FALSE.
			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Permanently deletes one resource by Id, using the same configure, log, call and report
	/// sequence as DeletePermission.
	/// </summary>
	class DeleteResource : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Permanently deletes a file or folder from the user&apos;s Google Drive. The resource is not moved to trash, and is perminately deleted.' >"); info.XG(InputSchema); info.XG("<input  name=Id            desc='The Id of the resource to be deleted.' required='true\' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// The Id input goes to Connection.aX, the same member DeletePermission uses for
			// ResourceId.
			Configure(request); Connection.aX(request.kJ("Id"));
			try
			{

				LogRequest("DeleteResource");
				Connection.uN();

			}

			finally
			{

				LogResponse();

			}

			// Reached only when the delete call returned without throwing.
			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Downloads one resource either to a local path or into memory, then returns the bytes as
	/// FileData in the chosen encoding.
	/// </summary>
	class DownloadFile : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Downloads a file from the user&apos;s Google Drive.' >"); info.XG(InputSchema); info.XG("<input  name=Id            desc='The Id of the resource to be downloaded.' required='true\' />"); info.XG("<input  name=FileFormat    desc='The file format to be applied when saving the file, such as text/plain.  Leave empty to use the default format for the file.' />"); info.XG("<input  name=LocalFile     desc='The local file path, including file name, for the location where the file will be saved on disk. Leave empty to keep the file in memory.' />"); info.XG("<input  name=Encoding      desc='If the LocalFile input is left empty, the data will be output to FileData in the specified encoding.' values='NONE, BASE64' default='BASE64' />"); info.XG("<output name=FileData      desc='If the LocalFile input is empty, file data will be output in the format specified by the Encoding input.' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}


		public void Execute(RequestContext request)
		{

			// The Id is handed to Connection.aI, unlike the delete handlers, which use aX.
			Configure(request); Connection.aI(request.kJ("Id"));

			// The input is read under the lowercase key "localfile"; the path goes to Connection
			// only when ValueHelper.LC returns false for it.
			bool condition = !ValueHelper.LC(request.kJ("localfile"));
			if (condition)
			{

				Connection.Sb(request.kJ("localfile"));

			}

			string fileFormat;
			// FileFormat is passed through ValueHelper.Nl with an empty string as the second
			// argument, and the result goes to the download call.
			fileFormat = ValueHelper.Nl(request.kJ(("FileFormat")), "");

			try
			{

				LogRequest("DownloadFile");
				// The download call sits inside the try block, so a failure still gets its
				// response logged before the exception leaves Execute.
				Connection.aN(fileFormat);

			}

			finally
			{

				LogResponse();

			}

			// FileData is produced only when Connection.V() has a nonzero length; otherwise
			// Success is the only output.
			condition = Connection.V().Length > 0;
			if (condition)
			{

				// An absent Encoding counts as its declared default BASE64; case is ignored.
				string encoding = request.kJ("Encoding") ?? "BASE64";
				// NONE sends the data through ValueHelper.CC. Any Encoding other than NONE or
				// BASE64, for example "HEX", matches neither branch, so no FileData is written
				// while Success is still TRUE.
				condition = string.Equals(encoding, "NONE", StringComparison.OrdinalIgnoreCase);
				if (condition)
				{

					request.tD("FileData", ValueHelper.CC(Connection.V()));

				}

				else
				{

					condition = string.Equals(encoding, "BASE64", StringComparison.OrdinalIgnoreCase);
					if (condition)
					{

						// BASE64 is the path taken when Encoding is absent, because of the default
						// applied above.
						request.tD("FileData", ValueHelper.Lv(Connection.V()));

					}

				}

			}

			request.tD("Success", "TRUE");
			request.ka();

		}


	}

	/// <summary>
	/// Supplies translated versions of Drive error messages and a factory for exceptions that carry
	/// them.
	/// </summary>
	internal class DriveMessages : LocalizedResourcesBase
	{

		/// <summary>
		/// Keyed by the exact English message text, so a translation is found only when the message
		/// string matches a key character for character.
		/// </summary>
		private StringMap<string, string> translations = null;

		protected internal DriveMessages()
		{
			// Exactly two messages get translations here; every other message passes through
			// Localize unchanged.
			translations = new StringMap<string, string> ();
			translations.O("You must supply the OAuthAccessToken.", "OAuthAccessTokenを提供する必要があります。");
			translations.O("You must specify either the LocalFile path or FileData.", "LocalFileパスまたはFileDataのいずれかを指定する必要があります。");
		}

		/// <summary>
		/// Returns the translation only when language equals ErrorFactory.X and the map holds the
		/// message; otherwise the input message comes back as is. The language argument must not be
		/// null, because Equals is called on it.
		/// </summary>
		public string Localize(string language, string message)
		{

			string localized = message;
			if (language.Equals (ErrorFactory.X))
			{

				// A null result means no entry, and localized keeps the original message.
				var translated = translations.A(message);
				if (translated != null)
				{

					localized = translated;

				}

			}

			string result = localized;
			return result;

		}

		/// <summary>
		/// Hands the shared DriveClient instance to ErrorFactory.T together with the source label,
		/// the message and its format arguments, and returns the exception without throwing it.
		/// Callers throw it themselves.
		/// </summary>
		public static ApiException CreateException(string source, string message, params object [] args)
		{

			ApiException exception = ErrorFactory.T(DriveClient, source, message, args);

			return exception;

		}

		/// <summary>
		/// One static instance, created during type initialization and shared by every
		/// CreateException call.
		/// </summary>
		public static DriveMessages DriveClient = new DriveMessages();


	}


	/// <summary>
	/// Lists permissions for one resource and writes one output row per permission, converting the
	/// numeric role and type codes to names.
	/// </summary>
	class ListPermissions : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Lists permissions on a resource (files and folders) on the user&apos;s Google Drive.'>"); info.XG(InputSchema); info.XG("<input name=ResourceId      desc='The Id of the resource you wish to show permissions for.' required='true\' />"); info.XG("<input name=NextPageToken   desc='The page token for the next page of results.' />"); info.XG("<output name=PermissionId    desc='The Id of the permission for the resource.' />"); info.XG("<output name=Role            desc='The role specified for the permission.' />"); info.XG("<output name=Type            desc='The type entity to which the permission applies.' />"); info.XG("<output name=Value           desc='The value for the permission type.' />"); info.XG("<output name=AdditionalRoles desc='Additional roles (if any) for the user, group, or domain' />"); info.XG("<output name=ETag            desc='The ETag of the permission.' />"); info.XG("<output name=NextPageToken   desc='The next page token for paged results.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// A page token is forwarded to Connection.aY only when ValueHelper.LC returns false
			// for it, so the first page is requested without one.
			Configure(request); bool condition = !ValueHelper.LC(request.kJ("NextPageToken"));
			if (condition)
			{

				Connection.aY(request.kJ("NextPageToken"));

			}

			// ResourceId is set on every run, after the optional page token.
			Connection.aX(request.kJ("ResourceId"));

			try
			{

				LogRequest("ListPermissions");
				Connection.uO();

			}

			finally
			{

				LogResponse();

			}

			// The loop bound comes from Connection.x(), and Connection.aD(index) is called first,
			// so every getter below reads the entry at that index.
			for (int index = 0; index < Connection.x(); index++)
			{

				Connection.aD(index);
				// ResourceId is echoed from the input on every row, so each output row names the
				// resource it belongs to.
				request.tD("ResourceId", request.kJ("ResourceId"));
				request.tD("PermissionId", Connection.y());
				string role;
				role = "";

				// Role codes map as 0 to READER, 1 to WRITER and 2 to OWNER. Any other code, for
				// example 5, leaves Role as an empty string instead of failing.
				condition = (Connection.K() == 0);
				if (condition)
				{

					role = "READER";

				}

				else
				{

					condition = (Connection.K() == 1);
					if (condition)
					{

						role = "WRITER";

					}

					else
					{

						condition = (Connection.K() == 2);
						if (condition)
						{

							role = "OWNER";

						}

					}

				}

				string type;
				type = "";

				// Type codes map as 0 to USER, 1 to GROUP, 2 to DOMAIN and 3 to ANYONE.
				// UpdatePermission writes the same codes through Connection.al, so both handlers
				// must keep this table in step.
				condition = (Connection.p() == 0);
				if (condition)
				{

					type = "USER";

				}

				else
				{

					condition = (Connection.p() == 1);
					if (condition)
					{

						type = "GROUP";

					}

					else
					{

						condition = (Connection.p() == 2);
						if (condition)
						{

							type = "DOMAIN";

						}

						else
						{

							condition = (Connection.p() == 3);
							if (condition)
							{

								type = "ANYONE";

							}

						}

					}

				}

				request.tD("Role", role);
				request.tD("Type", type);
				request.tD("Value", Connection.Q());
				request.tD("AdditionalRoles", Connection.d());
				request.tD("ETag", Connection.L());
				// The same NextPageToken is repeated on every row, so a caller can read it from
				// any row to fetch the next page.
				request.tD("NextPageToken", Connection.F());

				// Called once per permission, after all of that row's outputs are set.
				request.ka();

			}

		}
	}

	/// <summary>
	/// Lists Drive resources or fetches one by Id, and writes one output row per resource with its
	/// metadata and its parent and child lists.
	/// </summary>
	class ListResources : DriveCommandBase, ICommandHandler
	{
		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Lists resources (files and folders) available on a user&apos;s Google Drive.'>"); info.XG(InputSchema); info.XG("<input name=IncludeFiles  desc='Whether or not to include files in the resource listing. When FALSE, only folders will be returned.' values='TRUE,FALSE' default='TRUE' />"); info.XG("<input name=NextPageToken desc='The page token for the next page of results.' />"); info.XG("<input name=MaxResults    desc='The maximum number of results to be returned.' />"); info.XG("<input name=Query         desc='The query string to search for files formatted using Google&apos;s filter: https://developers.google.com/drive/search-parameters.' />"); info.XG("<input name=Id            desc='The Id of the resource you wish to show information for. If empty, all available resources will be returned.' />"); info.XG("<output name=Id            desc='The Id of the resource.' />"); info.XG("<output name=Title         desc='The title of the file or folder.' />"); info.XG("<output name=Description   desc='A short description of the file or folder.' />"); info.XG("<output name=Formats       desc='A comma separated list of file formats.' />"); info.XG("<output name=Extension     desc='The extension of the file.' />"); info.XG("<output name=MIMEType      desc='The MIME type of the file.' />"); info.XG("<output name=CreatedDate   desc='The creation date of the file or folder.' />"); info.XG("<output name=ModifiedDate  desc='The last modified date of the resource.' />"); info.XG("<output name=Size          desc='The size of the file in bytes.' />"); info.XG("<output name=Owners        desc='A comma separated list of owners.' />"); info.XG("<output name=Folder        desc='Whether or not the resource is a folder.' />"); info.XG("<output name=Starred       desc='Whether or not the resource is starred.' />"); info.XG("<output name=Restricted    desc='Whether or not the resource is restricted.' />"); info.XG("<output name=Hidden        desc='Whether or not the resource is hidden.' />"); info.XG("<output name=Trashed       desc='Whether or not the resource is trashed.' />"); info.XG("<output name=Viewed        desc='Whether or not the resource was viewed.' />"); info.XG("<output name=ETag          desc='The ETag of the resource.' />"); info.XG("<output name=ParentIds#    desc='A semicolon separated list of parent folder Ids.' />"); info.XG("<output name=ParentIsRoot# desc='A semicolon separated list of booleans indicating if the parent folder is the root folder.' />"); info.XG("<output name=ChildIds#     desc='A semicolon separated list of child resource Ids.' />"); info.XG("<output name=ChildLinks#   desc='A semicolon separated list of child resource links.' />"); info.XG("<output name=NextPageToken desc='The next page token for paged results.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// IncludeFiles and MaxResults are forwarded as "name=value" strings through
			// Connection.ae, so MaxResults 50 becomes "MaxResults=50". The value text is passed
			// unvalidated.
			Configure(request); bool condition = !ValueHelper.LC(request.kJ("IncludeFiles"));
			if (condition)
			{

				Connection.ae("IncludeFiles=" + request.kJ("IncludeFiles"));

			}

			condition = !ValueHelper.LC(request.kJ("MaxResults"));
			if (condition)
			{

				Connection.ae("MaxResults=" + request.kJ("MaxResults"));

			}

			condition = !ValueHelper.LC(request.kJ("NextPageToken"));
			if (condition)
			{

				// Paging here goes through Connection.aG, not the aY used by ListPermissions.
				Connection.aG(request.kJ("NextPageToken"));

			}

			condition = !ValueHelper.LC(request.kJ("Query"));
			if (condition)
			{

				// The query text is forwarded under the parameter name "q" exactly as given.
				Connection.u("q", request.kJ("Query"));

			}

			try
			{

				LogRequest("ListResources");
				// A given Id selects the single-resource call aI, the same one DownloadFile uses;
				// otherwise uj runs. Both run inside the try block, so logging happens either way.
				condition = !ValueHelper.LC(request.kJ("Id"));
				if (condition)
				{

					Connection.aI(request.kJ("Id"));

				}

				else
				{

					Connection.uj();

				}

			}

			finally
			{

				LogResponse();

			}

			// Connection.aP(index) is called before the getters, so each row reads the resource at
			// that index. The bound is Connection.O().
			for (int index = 0; index < Connection.O(); index++)
			{

				Connection.aP(index);
				request.tD("Id", Connection.ut());
				request.tD("Title", Connection.ue());
				request.tD("Description", Connection.W());
				request.tD("Formats", Connection.uu());
				request.tD("Extension", Connection.ub());
				request.tD("MIMEType", Connection.uG());
				request.tD("CreatedDate", Connection.j());
				request.tD("ModifiedDate", Connection.ud());
				// Size is converted to text by ValueHelper.Lk before output.
				request.tD("Size", ValueHelper.Lk(Connection.uL()));
				request.tD("Owners", Connection.ux());
				// Folder is FALSE only when uF() returns 0; any other value, such as 1 or 2,
				// reports TRUE.
				request.tD("Folder", Connection.uF() == 0 ? "FALSE" : "TRUE");
				request.tD("Starred", ValueHelper.kZ(Connection.uy()));
				request.tD("Restricted", ValueHelper.kZ(Connection.uM()));
				request.tD("Hidden", ValueHelper.kZ(Connection.uS()));
				request.tD("Trashed", ValueHelper.kZ(Connection.ua()));
				request.tD("Viewed", ValueHelper.kZ(Connection.uK()));
				request.tD("ETag", Connection.Z());
				request.tD("NextPageToken", Connection.uC());

				// ParentIds# and ParentIsRoot# are written in pairs inside one loop, so the nth Id
				// lines up with the nth root flag.
				for (int parent = 0; parent < Connection.uh(); parent++)
				{

					request.tD("ParentIds#", Connection.av(parent));
					request.tD("ParentIsRoot#", ValueHelper.kZ(Connection.ao(parent)));

				}

				for (int child = 0; child < Connection.uh(); child++)
				{

					request.tD("ChildIds#", Connection.av(child));
					request.tD("ChildLinks#", Connection.av(child));

				}

				// Emits the row after its scalar fields and its repeated parent and child values
				// are all set.
				request.ka();

			}

		}
	}

	/// <summary>
	/// Moves a resource to trash by Id and reports Success once the call returns.
	/// </summary>
	internal class MoveToTrash : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Moves a file or folder on the user&apos;s Google Drive to their trash folder.' >"); info.XG(InputSchema); info.XG("<input  name=Id            desc='The Id of the resource to be moved to trash.' required='true\' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// The Id goes to Connection.aX before the call, as in DeleteResource.
			Configure(request); Connection.aX(request.kJ("Id"));
			try
			{

				LogRequest("MovetoTrash");
				Connection.uI();

			}

			finally
			{

				LogResponse();

			}

			// Reached only when the trash call did not throw.
			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Restores a trashed resource by Id; the sequence matches MoveToTrash except for the
	/// Connection call.
	/// </summary>
	internal class RestoreFromTrash : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Restores a file or folder on the user&apos;s Google Drive to their trash folder.' >"); info.XG(InputSchema); info.XG("<input  name=Id            desc='The Id of the resource to be restored from trash.' required='true\' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			Configure(request); Connection.aX(request.kJ("Id"));
			try
			{

				LogRequest("RestoreFromTrash");
				// If this call throws, LogResponse still runs and Success is not written.
				Connection.uV();

			}

			finally
			{

				LogResponse();

			}

			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Updates an existing permission's type and additional role for one resource.
	/// </summary>
	internal class UpdatePermission : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Updates an existing permission for a resource on the user&apos;s Google Drive.' >"); info.XG(InputSchema); info.XG("<input  name=PermissionId   desc='The Id of the permission to be updated.' required='true\' />"); info.XG("<input  name=ResourceId     desc='The Id of the resource.' required='true\' />"); info.XG("<input  name=Type           desc='Defines a user, group, or domain that the permission role will apply to.' values='USER,GROUP,DOMAIN,ANYONE' default='USER' required='true\' />"); info.XG("<input  name=AdditionalRole desc='Defines additional roles that will apply to the user, group, or domain.  Currently, only COMMENTER is available.' values='COMMENTER' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// ResourceId and PermissionId are set in the same order that DeletePermission uses.
			Configure(request); Connection.aX(request.kJ("ResourceId"));
			Connection.Sz(request.kJ("PermissionId"));
			string type;
			type = request.kJ("Type");

			// Type names are matched with StringHelper2.g and map to 0 for USER, 1 for GROUP, 2
			// for DOMAIN and 3 for ANYONE, the codes ListPermissions reads back. A name outside
			// these four makes no Connection.al call at all.
			bool condition = StringHelper2.g(type, "USER");
			if (condition)
			{

				Connection.al(0);

			}

			else
			{

				condition = StringHelper2.g(type, "GROUP");
				if (condition)
				{

					Connection.al(1);

				}

				else
				{

					condition = StringHelper2.g(type, "DOMAIN");
					if (condition)
					{

						Connection.al(2);

					}

					else
					{

						condition = StringHelper2.g(type, "ANYONE");
						if (condition)
						{

							Connection.al(3);

						}

					}

				}

			}

			// AdditionalRole is set on every run, through ValueHelper.Nl with an empty string as
			// the second argument.
			Connection.Sw(ValueHelper.Nl(request.kJ("AdditionalRole"), ""));
			try
			{

				LogRequest("UpdatePermission");
				Connection.uW();

			}

			finally
			{

				LogResponse();

			}

			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Updates a resource's metadata and replaces its content from a local file or from inline
	/// FileData.
	/// </summary>
	internal class UpdateResource : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Updates an existing file or folder on the user&apos;s Google Drive.' >"); info.XG(InputSchema); info.XG("<input  name=Id            desc='The Id of the resource to be updated. required='true\' />"); info.XG("<input  name=Title         desc='A title for the file, included extension.' />"); info.XG("<input  name=Description   desc='A description for the file.' />"); info.XG("<input  name=Hidden        desc='Whether or not the resource is hidden.' values='TRUE,FALSE' />"); info.XG("<input  name=Restricted    desc='Whether or not the resource is restricted.' values='TRUE,FALSE' />"); info.XG("<input  name=Starred       desc='Whether or not the resource is starred.' values='TRUE,FALSE' />"); info.XG("<input  name=Viewed        desc='Whether or not the resource was viewed.' values='TRUE,FALSE' />"); info.XG("<input  name=MIMEType      desc='Explicitly sets the MIME type for the document.  If left empty, it will be determined automatically.' />"); info.XG("<input  name=LocalFile     desc='The local file path, including file name, of the file to be uploaded. Required when FileData is not specified.' />"); info.XG("<input  name=FileData      desc='If the LocalFile input is empty, file data will be output in the format specified by the Encoding input.' />"); info.XG("<input  name=Encoding      desc='The FileData input encoding type.' values='NONE, BASE64' default='BASE64' />"); info.XG("<output name=Success       desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			// The Title is set only when ValueHelper.LC returns false for it, and it goes to
			// Connection.aa.
			Configure(request); Connection.aX(request.kJ("Id")); bool condition = !ValueHelper.LC(request.kJ("Title"));
			if (condition)
			{

				Connection.aa(request.kJ("Title"));

			}

			condition = !ValueHelper.LC(request.kJ("Description"));
			if (condition)
			{

				Connection.aa(request.kJ("Description"));

			}

			condition = !ValueHelper.LC(request.kJ("MIMEType"));
			if (condition)
			{

				Connection.aC(request.kJ("MIMEType"));

			}

			// The four flags are set on every run through ValueHelper.Nx with false as the second
			// argument, not only when the input is present.
			Connection.aJ(ValueHelper.Nx(request.kJ("Starred"), false));
			Connection.af(ValueHelper.Nx(request.kJ("Restricted"), false));
			Connection.ak(ValueHelper.Nx(request.kJ("Hidden"), false));
			Connection.aU(ValueHelper.Nx(request.kJ("Viewed"), false));

			// LocalFile takes precedence: when both LocalFile and FileData are given, FileData is
			// never read.
			condition = !ValueHelper.LC(request.kJ("LocalFile"));
			if (condition)
			{

				Connection.Sb(request.kJ("LocalFile"));

			}

			else
			{

				condition = !ValueHelper.LC(request.kJ("FileData"));
				if (condition)
				{

					// Encoding is matched with exact, case-sensitive Equals, unlike DownloadFile,
					// and it is read without a default. Only NONE or BASE64 pass data to
					// Connection.aS.
					condition = request.kJ("Encoding").Equals("NONE");
					if (condition)
					{

						Connection.aS(request.kJ("FileData"));

					}

					else
					{

						condition = request.kJ("Encoding").Equals("BASE64");
						if (condition)
						{

							// BASE64 text is first converted by ValueHelper.LQ, and the result is
							// handed to aS.
							Connection.aS(ValueHelper.LQ(request.kJ("FileData")));

						}

					}

				}

				else
				{

					// With neither a file path nor data, the handler throws before LogRequest, so
					// no remote call is made and nothing is logged. DriveMessages holds a
					// translation for this exact message.
					throw DriveMessages.CreateException("Google Drive Exception", "You must specify either the LocalFile path or FileData.", new object [] {});

				}

			}

			try
			{

				LogRequest("UpdateResource");
				// The update call runs only after content and metadata have been staged on
				// Connection.
				Connection.uR();

			}

			finally
			{

				LogResponse();

			}

			request.tD("Success", "TRUE");
			request.ka();

		}

	}

	/// <summary>
	/// Uploads new content with metadata and optional parent folders, and returns the new
	/// resource's Id.
	/// </summary>
	internal class UploadFile : DriveCommandBase, ICommandHandler
	{

		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();

			info.XG("<rsb:info desc='Uploads a file to the user&apos;s Google Drive.' >"); info.XG(InputSchema); info.XG("<input  name=LocalFile       desc='The local file path, including file name, of the file to be uploaded. Required when FileData is not specified.' />"); info.XG("<input  name=FileData        desc='If the LocalFile input is empty, file data will be output in the format specified by the Encoding input.' />"); info.XG("<input  name=Encoding        desc='The FileData input encoding type.' values='NONE, BASE64' default='BASE64' />"); info.XG("<input  name=ConvertDocument desc='Whether to convert the uploaded document to a Google Documents format.' values='TRUE,FALSE' default='FALSE' />"); info.XG("<input  name=Title           desc='A title for the file, included extension.' required=true/>"); info.XG("<input  name=Description     desc='A description for the file.' />"); info.XG("<input  name=Hidden          desc='Whether or not the resource is hidden.' values='TRUE,FALSE' default='FALSE'/>"); info.XG("<input  name=Restricted      desc='Whether or not the resource is restricted.' values='TRUE,FALSE' default='FALSE'/>"); info.XG("<input  name=Starred         desc='Whether or not the resource is starred.' values='TRUE,FALSE' default='FALSE'/>"); info.XG("<input  name=MIMEType        desc='Explicitly sets the MIME type for the document.  If left empty, it will be determined automatically.' />"); info.XG("<input  name=Parents#        desc='Ids of the parent folders for the uploaded document.' />"); info.XG("<output name=Success         desc='Whether the operation was successful or not.' />"); return info.ToString();
		}

		public void Execute(RequestContext request)
		{

			Configure(request); bool condition = !ValueHelper.LC(request.kJ("Description"));
			if (condition)
			{

				Connection.aa(request.kJ("Description"));

			}

			condition = !ValueHelper.LC(request.kJ("MIMEType"));
			if (condition)
			{

				Connection.aC(request.kJ("MIMEType"));

			}

			Connection.aJ(ValueHelper.Nx(request.kJ("Starred"), false));
			Connection.af(ValueHelper.Nx(request.kJ("Restricted"), false));
			Connection.ak(ValueHelper.Nx(request.kJ("Hidden"), false));
			// ConvertDocument is set on every run, with false as the second argument to
			// ValueHelper.Nx.
			Connection.SM(ValueHelper.Nx(request.kJ("ConvertDocument"), false));

			// The check reads "Parents", but the loop counts and reads "parents" through kf and
			// lz. Each parent Id goes to Connection.aR in index order.
			condition = !ValueHelper.LC(request.kJ("Parents"));
			if (condition)
			{

				for (int index = 0; index < request.kf("parents"); index++)
				{

					Connection.aR(request.lz("parents", index));

				}

			}

			// The content source is chosen as in UpdateResource: LocalFile wins, then FileData
			// with an exact NONE or BASE64 Encoding, and otherwise an exception is thrown before
			// any logging.
			condition = !ValueHelper.LC(request.kJ("LocalFile"));
			if (condition)
			{

				Connection.Sb(request.kJ("LocalFile"));

			}

			else
			{

				condition = !ValueHelper.LC(request.kJ("FileData"));
				if (condition)
				{

					condition = request.kJ("Encoding").Equals("NONE");
					if (condition)
					{

						Connection.aS(request.kJ("FileData"));

					}

					else
					{

						condition = request.kJ("Encoding").Equals("BASE64");
						if (condition)
						{

							Connection.aS(ValueHelper.LQ(request.kJ("FileData")));

						}

					}

				}

				else
				{

					throw DriveMessages.CreateException("Google Drive Exception", "You must specify either the LocalFile path or FileData.", new object [] {});

				}

			}

			// Starts empty so the result check below has a value to test; when ab throws, the
			// exception propagates and the check is never reached.
			string resourceId;
			resourceId = "";

			try
			{

				LogRequest("UploadFile");
				// Title is passed only at this point, to Connection.ab, and its return value is
				// taken as the new resource's Id.
				resourceId = Connection.ab(request.kJ("Title"));

			}

			finally
			{

				LogResponse();

			}

			// Unlike the other Drive handlers, a call that returns without throwing can still
			// report Success=FALSE, whenever ValueHelper.LC returns true for the returned Id. In
			// that case no Id output is written.
			condition = !ValueHelper.LC(resourceId);
			if (condition)
			{

				request.tD("Success", "TRUE");
				request.tD("Id", resourceId);

			}

			else
			{

				request.tD("Success", "FALSE");

			}

			request.ka();

		}

	}

	/// <summary>
	/// Holds shared markup fragments that OAuthAuthenticate places in its description. The fields
	/// are public static and not readonly, so any assignment changes every later description.
	/// </summary>
	internal class AuthConstantsBase : SecureResponseHandler
	{

		public AuthConstantsBase()
		{
		}

		public static string NamespaceDeclaration = "<ns prefix='ggl' name='http://www.schemas.example/ns?GoogleauthOps/v1/' />";
		public static string EmailInput = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";
		public static string PasswordInput = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";

	}





	/// <summary>
	/// Obtains a Google OAuth 2.0 access token, by JWT or by client credentials, and writes the
	/// token, the refresh token and the expiry as outputs.
	/// </summary>
	class OAuthAuthenticate : AuthConstantsBase, ICommandHandler
	{

		/// <summary>
		/// Unlike the Drive handlers, this description closes its rsb:info element at the end.
		/// </summary>
		public string GetDescription()
		{
			TextBuilder info = new TextBuilder();
			info.XG("<rsb:info desc='Authenticate to the Google using OAuth.'>");
			info.XG(AuthConstantsBase.NamespaceDeclaration);
			info.XG(AuthConstantsBase.EmailInput);
			info.XG(AuthConstantsBase.PasswordInput);
			info.XG("<input name=service          desc='The service identifier to authenticate with (i.e. blogger, cl (calendar), writely (docs), wise (spreadsheets) etc.). Refer to &apos;http://code.google.com/apis/base/faq_gdata.html#clientlogin&apos; for details. ClientLogin required parameter.'/>");

			info.XG("<input name='code'            desc='The authorization code returned from the initial request. OAUTH v2 only.'/>");
			info.XG("<input name='refreshToken'    desc='The refresh token returned from the initial request to get the access token. OAUTH v2 only.'/>");
			info.XG("<input name='client_id'       desc='The client_id obtained during application registration. OAUTH v2 only.'/>");
			info.XG("<input name='client_secret'   desc='The client secret obtained during application registration. OAUTH v2 only.'/>");
			info.XG("<input name='redirect_uri'    desc='The URI registered with the application. OAUTH v2 only.'/>");
			info.XG("<input name='grant_type'      values='CODE,REFRESH' default='CODE' desc='Authorization grant type. OAUTH v2 only.' />");
			info.XG("<input name='scope'           desc='Indicates the Google API access your application is requesting. Refer to: http://code.google.com/apis/gdata/faq.html#AuthScopes. OAUTH v2 only.'/>");
			info.XG("<input name='response_type'   values='CODE,TOKEN' default='CODE' desc='Determines if the Google OAuth 2.0 endpoint returns an authorization code. OAUTH v2 only.'/>");
			info.XG("<input name='state'           desc='Indicates any state which may be useful to your application upon receipt of the response. OAUTH v2 only.'/>");
			info.XG("<input name='access_type'     values='ONLINE,OFFLINE' default='ONLINE' desc='Indicates if your application needs to access a Google API when the user is not present at the browser. OAUTH v2 only.'/>");
			info.XG("<input name='approval_prompt' values='AUTO,FORCE' default='AUTO' desc='Indicates if the user should be re-prompted for consent. OAUTH v2 only.'/>");
			info.XG("<input name='authmode'        values='APP,WEB' def='WEB' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH v2.0.' />");

			info.XG("<input name='oauth_use_jwt'   default='False' desc='' />");
			info.XG("<input name='jwt_issuer'                           desc='' />");
			info.XG("<input name='jwt_subject'                          desc='' />");
			info.XG("<input name='jwt_scope'                            desc='' />");
			info.XG("<input name='jwt_validity_time'     default='3600' desc='' />");
			info.XG("<input name='jwt_cert_store_type'                  desc='' />");
			info.XG("<input name='jwt_cert_store'                       desc='' />");
			info.XG("<input name='jwt_cert_store_password'              desc='' />");
			info.XG("<input name='jwt_cert_subject'                     desc='' />");

			info.XG("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.XG("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.XG("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

			info.XG("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

			info.XG("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");

			info.XG("<output name=authtoken     desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			info.XG("<output name=refresh_token desc='A token that may be used to obtain a new access token. OAUTH v2 only.'/>");
			info.XG("<output name=expires_in    desc='The remaining lifetime on the access token. OAUTH v2 only.'/>");
			info.XG("</rsb:info>");

			string text = info.ToString();
			return text;
		}



		/// <summary>
		/// Validates the credential inputs, configures a ConnectorSettings object for the chosen
		/// flow, runs the exchange, and copies token values from the settings to the request.
		/// </summary>
		public void Execute(RequestContext request)
		{
			this.Context = request;
			bool useJwt = ValueHelper.Nx(request.kJ("oauth_use_jwt"), false);
			// Both client_id and client_secret must pass the ValueHelper.LC test unless JWT is on.
			// For example, client_id alone with oauth_use_jwt false throws before any settings are
			// built.
			bool hasCredentials = !ValueHelper.LC(request.kJ("client_id")) && !ValueHelper.LC(request.kJ("client_secret"));
			if (!hasCredentials && !useJwt)
			{
				throw AuthErrorFactory.d("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.", new object [] {});
			}
			if (ValueHelper.V())
			{
				ValueHelper.xx(request, null);
			}
			// The settings object is built from the request, then given the version string "2.0"
			// and the texts for successful and failed authorization.
			ConnectorSettings oauthRequest = ConnectorSettings.gB(request);
			oauthRequest.s("2.0");
			oauthRequest.gU("Google OAuth Authorization Successful!");
			oauthRequest.gy("Google OAuth Authorization Failed!");

			if (useJwt)
			{
				// Validity is checked before any exchange: 3600 passes, while 7200 throws. The
				// documented default is 3600.
				int validityTime = ValueParser.ParseInt(request.kJ("jwt_validity_time"));
				bool tooLong = validityTime > 3600;
				if (tooLong)
				{
					throw AuthErrorFactory.d("GetOAuthAccessTokenException", "The token is expired. Tokens are valid for 3600 seconds.", new object[] { });
				}
				oauthRequest.gw(validityTime);
				oauthRequest.gd(request.kJ("jwt_cert_store_type"));
				oauthRequest.gs(request.kJ("jwt_cert_store"));
				oauthRequest.gH(request.kJ("jwt_cert_store_password"));
				oauthRequest.gj(request.kJ("jwt_cert_subject"));
				oauthRequest.gg(request.kJ("jwt_subject"));
				// Both endpoint setters receive the same token address, and the signing algorithm
				// is fixed to RSA-SHA256.
				oauthRequest.m("https://www.googleapis.com/oauth2/v3/token");
				oauthRequest.gQ("https://www.googleapis.com/oauth2/v3/token");
				oauthRequest.gE("RSA-SHA256");
				oauthRequest.gk(request.kJ("scope"));
				// The JWT flow goes through OAuthExchange.c, while both client-credential modes
				// below use OAuthExchange.V.
				OAuthExchange.c(oauthRequest, request, true);
			}
			else
			{
				oauthRequest.m("https://accounts.google.com/o/oauth2/token");
				// The mode defaults to "Web" and is upper-cased, so "app" or "App" selects the APP
				// branch. Any other value, including a misspelling, takes the web branch.
				string mode = ValueHelper.Nl(request.kJ("authmode"), "Web").ToUpper();
				if (mode.Equals("APP"))
				{
					// In APP mode the redirect is set to an empty string after AppAuthHelper.g
					// runs, and the last argument to OAuthExchange.V is 1.
					AppAuthHelper.g(oauthRequest, request);
					oauthRequest.y("");
					OAuthExchange.V(oauthRequest, request, true, 1);
				}
				else
				{
					// Web mode forwards code, refreshToken and redirect_uri from the inputs, and
					// the last argument to OAuthExchange.V is 0.
					oauthRequest.E(request.kJ("code"));
					oauthRequest.gt(request.kJ("refreshToken"));
					oauthRequest.y(request.kJ("redirect_uri"));
					OAuthExchange.V(oauthRequest, request, true, 0);
				}
			}
			// Both tokens are read after the exchange returns, so a failed exchange that throws
			// produces no outputs.
			string token = oauthRequest.F();
			string refreshToken = oauthRequest.vb();
			HeaderCollection outValues = oauthRequest.lu();
			// Iteration is skipped when the collection is null or holds no entries, so only the
			// authtoken and refresh token outputs below are written.
			bool hasValues = outValues != null && outValues.x() > 0;
			if (hasValues)
			{
				KeyEnumerator iterator = outValues.d();
				while (iterator.kM())
				{
					string key = (string)iterator.kU();
					// Keys are lowercased before matching, so "Refresh_Token" or "EXPIRES_IN" are
					// still recognized. The lookup then uses the lowercased key.
					key = key.ToLower();
					bool isRefreshToken = key.Equals("refresh_token");
					if (isRefreshToken)
						request.tD("refresh_token", (string)outValues.L(key));
					bool isExpiresIn = key.Equals("expires_in");
					if (isExpiresIn)
						request.tD("expires_in", (string)outValues.L(key));
				}
			}
			// authtoken is written on every successful run, even when the token value is empty.
			request.tD("authtoken", token);
			// This refresh token comes from the settings object and is written after the loop, so
			// refresh_token can be written a second time when the collection also held one.
			if (!ValueHelper.LC(refreshToken))
			{
				request.tD("refresh_token", refreshToken);
			}
			request.tY("Google authentication", null);


		}




	}


}
