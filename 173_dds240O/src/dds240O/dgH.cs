/*
 * Wraps the Microsoft Graph drive API: setters and the Gc property dispatcher hold the selected
 * drive, group, site, user, item id or path and the options, and the public operations turn these
 * into Graph URLs through BuildDriveUrl and BuildUrl, with request bodies written through base.j.
 * pp applies the stored Authorization value or the oauth helper's token, builds the full URL with
 * BuildRequestUrl from four one-shot flags, and clears those flags again through fr. Listing calls
 * page with stored nextLink and deltaLink values, parse each item into a dOO kept in the resources
 * list, and pass it to the owner when the owner implements dLU. Uploads send empty content
 * directly, or create an upload session and then send one ranged request or chunks through jI.
 * Headers, content type and timeout changed for one call are saved first and restored in finally
 * blocks.
 */
using System;
using EvdeFen.ODBCm;
using dds240O;
using dds240O.filesystem;

namespace dds240O
{
  /// <summary>
  /// Drive client built on dtj. It also implements dLU itself, so N, LK and O can be handed on to
  /// an owner that implements dLU.
  /// </summary>
  internal class dgH : dtj, dLU, Oqg, Ls {
        private int listDrivesScope;
        private bool listSharedResources;
        private int maxResults;
        private bool renameIfExists;
        /// <summary>
        /// OAuth helper created in the constructor against the Microsoft identity platform v2
        /// endpoints; pp asks it for a token when no Authorization value is stored.
        /// </summary>
        private dgU oauth;
        /// <summary>
        /// encodeQuery, omitAuthorization, absoluteUrl and rebuildQuery apply to a single request
        /// only: callers set them just before m or pp, and fr sets all four back to false.
        /// </summary>
        private bool encodeQuery;
        private bool omitAuthorization;
        private bool absoluteUrl;
        private bool rebuildQuery;
        /// <summary>
        /// Mode of the previous ListResources call, or -1 after Reset; a page is added to the
        /// resources already held only when the same mode is continued.
        /// </summary>
        private int lastListMode;

        /// <summary>
        /// drives holds dOg entries added through Lk, defaultParams holds dOd pairs that
        /// BuildRequestUrl adds to every request that is not a next link, and resources holds the
        /// dOO items parsed from list responses.
        /// </summary>
        private dRs drives = new dRs();
        private dRs defaultParams = new dRs();
        private dRs resources = new dRs();

        private WLk authorization = new WLk();
        /// <summary>
        /// Continuation link for delta listing (mode 0). g and R keep this and deltaLink from both
        /// being set: storing one of them clears the other.
        /// </summary>
        private WLk nextChangeMarker = new WLk();
        private WLk reservedText1 = new WLk();
        private WLk reservedVersion = new WLk();
        private WLk reservedText2 = new WLk();
        private WLk copyStatusUrl = new WLk();
        private WLk copyToDrive = new WLk();
        private WLk createLinkScope = new WLk();
        private WLk driveId = new WLk();
        private WLk reservedText3 = new WLk();
        private WLk endpoint = new WLk();
        private WLk groupId = new WLk();
        private WLk deltaLink = new WLk();
        private WLk relativePath = new WLk();
        private WLk remoteId = new WLk();
        private WLk remotePath = new WLk();
        /// <summary>
        /// Content for uploads and the target of DownloadContent; PH measures it in UploadResource
        /// and pp sends its bytes in UploadInOnePiece.
        /// </summary>
        private IIW contentBuffer = new IIW();
        private WLk listNextLink = new WLk();
        /// <summary>
        /// Upload session URL filled by CreateUploadSession from the response's uploadUrl;
        /// UploadInOnePiece and jI send to it as an absolute URL.
        /// </summary>
        private WLk uploadUrl = new WLk();
        private WLk searchNextLink = new WLk();
        private WLk siteId = new WLk();
        private WLk clientCreatedTime = new WLk();
        private WLk clientModifiedTime = new WLk();
        private WLk uploadExpDate = new WLk();
        private WLk userId = new WLk();
        private WLk specialFolder = new WLk();

        /// <summary>
        /// Set only when the owner passed to the constructor implements dLU; N, LK and O do nothing
        /// while it is null.
        /// </summary>
        private dLU listener = null;
        private WLk conflictBehavior = new WLk();

        public dgH (object owner, object settings) : base(owner, settings)
        {
            // The owner is kept only when it implements dLU, so events raised by this class reach
            // it.
            bool notListener = !(owner is dLU);
            if (!notListener)
            {
              listener = (dLU) owner;
            }

            // The oauth helper is configured here and again at the end of Reset, so a call to yI()
            // restores the same authorize and token endpoints.
            oauth = new dgU(null, settings, this);
            oauth.g("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");

            Reset();
        }

        /// <summary>
        /// Puts every option back to its default. The defaults include MaxResults -1,
        /// ListDrivesScope 0, CreateLinkScope "anonymous", the Graph endpoint and the
        /// "application/json" content type. It also empties the drive, resource and efh collections
        /// and the content buffer, and clears all stored links and the upload state.
        /// </summary>
        private void Reset ()
        {
            encodeQuery = false;
            omitAuthorization = false;
            absoluteUrl = false;
            rebuildQuery = false;

            // -1 matches no list mode, so the first ListResources call after Reset always starts a
            // fresh resources list.
            lastListMode = -1;

            listDrivesScope = 0;
            listSharedResources = false;
            maxResults = -1;
            renameIfExists = false;

            this.yI("application/json");
            this.kt(1);

            nextChangeMarker.h();
            conflictBehavior.h();
            reservedText1.h();
            reservedVersion.J("0.0");
            reservedText2.h();
            copyStatusUrl.h();
            copyToDrive.h();
            createLinkScope.J("anonymous");
            this.driveId.h();
            this.drives.Clear();
            reservedText3.h();
            endpoint.J("https://graph.microsoft.com");
            groupId.h();
            efh.Clear();
            deltaLink.h();
            relativePath.h();
            remoteId.h();
            remotePath.h();
            resources.Clear();
            contentBuffer.B();
            listNextLink.h();
            uploadUrl.h();
            searchNextLink.h();
            siteId.h();
            userId.h();
            specialFolder.h();
            clientCreatedTime.h();
            this.clientModifiedTime.h();
            uploadExpDate.h();
            authorization.h();

            oauth.g("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
        }

        /// <summary>
        /// Keeps a copy of the Authorization value in this class as well as passing it to the base.
        /// fO reads the copy, and pp applies it to the base again when the base value has been
        /// cleared.
        /// </summary>
        public override void Vp (string value)
        {
            authorization.J(value);

            base.Vp(value);
        }

        public override string fO ()
        {
            string value = authorization.R();

            return value;
        }

        public string n ()
        {
            string value = nextChangeMarker.R();

            return value;
        }

        public void g (string value)
        {
            // Setting a change marker while a delta link is stored clears the delta link through
            // R(""), so ListResources mode 0 resumes from only one of the two.
            bool keep = ((Ozk) this).U(value) <= 0 || !(((Ozk) this).U(this.s()) > 0);
            if (!keep)
            {
              this.R("");
            }

            nextChangeMarker.J(value);
        }

        public string v ()
        {
            string value = createLinkScope.R();

            return value;
        }

        /// <summary>
        /// Only "anonymous" or "organization" is accepted. The value is checked and stored after
        /// scope.a() has been applied, so the stored text is the processed form rather than the raw
        /// argument; anything else throws 202.
        /// </summary>
        public void d (string value)
        {
            WLk scope = new WLk();
            scope.J(value);
            scope.a();

            bool valid = scope.d("anonymous") || scope.d("organization");
            if (!valid)
            {
              throw new WIk(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
            }

            createLinkScope.J(scope.R());
        }

        public void k (string value)
        {
            this.driveId.J(value);
        }

        public virtual dRs o ()
        {
            dRs value = this.drives;
            return value;
        }

        public string J ()
        {
            string value = endpoint.R();

            return value;
        }

        public void F (string value)
        {
            endpoint.J(value);
            endpoint.m();

            bool notEmpty = !(endpoint.l() == 0);
            if (!notEmpty)
            {
              endpoint.J("https://graph.microsoft.com");
            }
            else
            {
              notEmpty = !endpoint.TT("/");
              if (!notEmpty)
              {
                endpoint.s(0, endpoint.l() - 1);
              }
            }
        }

        public int U ()
        {
            int value = listDrivesScope;

            return value;
        }

        public void C (int value)
        {
            // Accepts 0, 1 or 2 only; -1 or 3 throws 202.
            bool valid = value >= 0 && !(value > 2);
            if (!valid)
            {
              throw new WIk(202, "ListDrivesScope must be set to 0, 1, or 2.");
            }

            listDrivesScope = value;
        }

        public int F ()
        {
            int value = maxResults;

            return value;
        }

        public void B (int value)
        {
            // Accepts -1 or 1 to 1000: 0 fails the first test and 1001 fails the second, and both
            // throw 202. ListResources sends $top only when the value is above 0, so -1 leaves
            // page size to the server.
            bool valid = (value == -1 || value >= 1) && !(value > 1000);
            if (!valid)
            {
              throw new WIk(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
            }

            maxResults = value;
        }

        public string s ()
        {
            string value = deltaLink.R();

            return value;
        }

        public void R (string value)
        {
            // Mirrors g: storing a delta link while a change marker is held clears the marker, so
            // only one of the two drives the next delta request.
            bool keep = ((Ozk) this).U(value) <= 0 || !(((Ozk) this).U(this.n()) > 0);
            if (!keep)
            {
              g("");
            }

            deltaLink.J(value);
        }

        public string i ()
        {
            string value = remoteId.R();

            return value;
        }

        public void m (string value)
        {
            remoteId.J(value);
        }

        public string E ()
        {
            string value = remotePath.R();

            return value;
        }

        public void U (string value)
        {
            remotePath.J(value);
        }

        public bool h ()
        {
            bool value = renameIfExists;

            return value;
        }

        public void n (bool value)
        {
            renameIfExists = value;
        }

        public string k ()
        {
            string value = listNextLink.R();

            return value;
        }

        public void s (string value)
        {
            listNextLink.J(value);
        }

        public virtual dRs R ()
        {
            dRs value = resources;
            return value;
        }

        public void P (string value)
        {
            searchNextLink.J(value);
        }

        public bool Z ()
        {
            bool value = listSharedResources;

            return value;
        }

        /// <summary>
        /// Resets the base state first and then this class's state through Reset.
        /// </summary>
        public override void yI ()
        {
            base.yI();
            Reset();
        }

  /// <summary>
  /// Dispatches a named property in a fixed order of name tests. For each matched name, a() selects
  /// between returning the current value and storing the value taken from property; a store returns
  /// "". Names that are not matched here go to the oauth helper when its Q accepts them, and
  /// otherwise to base.Gc. Some aliases map to the same field: CopyToDocumentLibrary to
  /// CopyToDrive, and URL to Endpoint.
  /// </summary>
  protected internal override string Gc (IWP property)
  {
    int index;
    WLk list;

    bool skip = !property.F("ClientCreatedTime");
    if (!skip)
    {
      skip = !property.a();
      if (!skip)
      {
        return clientCreatedTime.R();
      }
      clientCreatedTime.J(property.d());
    }
    else
    {
      skip = !property.F("ClientModifiedTime");
      if (!skip)
      {
        skip = !property.a();
        if (!skip)
        {
          return this.clientModifiedTime.R();
        }
        this.clientModifiedTime.J(property.d());
      }
      else
      {
        skip = !property.F("CopyStatusUrl");
        if (!skip)
        {
          skip = !property.a();
          if (!skip)
          {
            return copyStatusUrl.R();
          }
          copyStatusUrl.J(property.d());
        }
        else
        {
          skip = !property.F("CopyToDrive") && !property.F("CopyToDocumentLibrary");
          if (!skip)
          {
            skip = !property.a();
            if (!skip)
            {
              return copyToDrive.R();
            }
            copyToDrive.J(property.d());
          }
          else
          {
            skip = !property.F("CreateLinkScope");
            if (!skip)
            {
              skip = !property.a();
              if (!skip)
              {
                return v();
              }
              this.d(property.d());
            }
            else
            {
              skip = !property.F("Endpoint") && !property.F("URL");
              if (!skip)
              {
                skip = !property.a();
                if (!skip)
                {
                  return J();
                }
                this.F(property.d());
              }
              else
              {
                skip = !property.F("GroupId");
                if (!skip)
                {
                  skip = !property.a();
                  if (!skip)
                  {
                    return groupId.R();
                  }
                  groupId.J(property.d());
                }
                else
                {
                  skip = !property.F("ListDrivesScope");
                  if (!skip)
                  {
                    skip = !property.a();
                    if (!skip)
                    {
                      // Numeric properties are returned as decimal text and set through the
                      // validating setters, so an out-of-range value still throws 202.
                      return string.Concat((object) U());
                    }
                    this.C(property.s());
                  }
                  else
                  {
                    skip = !property.F("ListSharedResources");
                    if (!skip)
                    {
                      skip = !property.a();
                      if (!skip)
                      {
                        return listSharedResources ? "True" : "False";
                      }
                      listSharedResources = property.R();
                    }
                    else
                    {
                      skip = !property.F("MaxResults");
                      if (!skip)
                      {
                        skip = !property.a();
                        if (!skip)
                        {
                          return string.Concat((object) this.F());
                        }
                        this.B(property.s());
                      }
                      else
                      {
                        skip = !property.F("RelativePath");
                        if (!skip)
                        {
                          skip = !property.a();
                          if (!skip)
                          {
                            return relativePath.R();
                          }
                          relativePath.J(property.d());
                        }
                        else
                        {
                          skip = !property.F("RenameIfExists");
                          if (!skip)
                          {
                            skip = !property.a();
                            if (!skip)
                            {
                              return h() ? "True" : "False";
                            }
                            this.n(property.R());
                          }
                          else
                          {
                            // Read-only indexed values: when a() is false the test fails and the
                            // next property names are tried, so setting these names falls through
                            // without effect here.
                            skip = !property.F("ResourceClientCreatedTime") || !property.a();
                            if (!skip)
                            {
                              index = property.m();
                              // Range check before LC, for example with 3 resources index 3 or -1
                              // throws 605 rather than reaching the list indexer.
                              skip = index >= 0 && index < bF();
                              if (!skip)
                              {
                                throw new WIk(605, "Invalid index.");
                              }
                              return this.LC(index).v();
                            }
                            skip = !property.F("ResourceClientModifiedTime") || !property.a();
                            if (!skip)
                            {
                              index = property.m();
                              skip = index >= 0 && index < bF();
                              if (!skip)
                              {
                                throw new WIk(605, "Invalid index.");
                              }
                              return this.LC(index).J();
                            }
                            skip = !property.F("SiteId");
                            if (!skip)
                            {
                              skip = !property.a();
                              if (!skip)
                              {
                                return siteId.R();
                              }
                              siteId.J(property.d());
                            }
                            else
                            {
                              // SubSites and UsersGroups trigger Graph requests on each read and
                              // return the collected ids joined by ";".
                              skip = !property.F("SubSites") || !property.a();
                              if (!skip)
                              {
                                list = new WLk();
                                this.ListSubSites(list);
                                return list.R();
                              }
                              skip = !property.F("UploadExpDate");
                              if (!skip)
                              {
                                skip = !property.a();
                                if (!skip)
                                {
                                  return uploadExpDate.R();
                                }
                                uploadExpDate.J(property.d());
                              }
                              else
                              {
                                skip = !property.F("UsersGroups") || !property.a();
                                if (!skip)
                                {
                                  list = new WLk();
                                  this.ListUserGroups(list);
                                  return list.R();
                                }
                                skip = !property.F("Range");
                                if (!skip)
                                {
                                  skip = !property.a();
                                  if (!skip)
                                  {
                                    return eey.R();
                                  }
                                  eey.J(property.w());
                                }
                                else
                                {
                                  skip = !property.F("UserId");
                                  if (!skip)
                                  {
                                    skip = !property.a();
                                    if (!skip)
                                    {
                                      return userId.R();
                                    }
                                    userId.J(property.w());
                                  }
                                  else
                                  {
                                    skip = !property.F("SpecialFolders");
                                    if (!skip)
                                    {
                                      skip = !property.a();
                                      if (!skip)
                                      {
                                        return this.specialFolder.R();
                                      }
                                      this.specialFolder.J(property.w());
                                    }
                                    else
                                    {
                                      // Names the oauth helper accepts through Q are handled
                                      // completely by it, both for reads and for writes.
                                      skip = oauth == null || !oauth.Q(property);
                                      if (!skip)
                                      {
                                        return oauth.m(property);
                                      }
                                      skip = !property.F("LogLevel");
                                      if (!skip)
                                      {
                                        skip = !property.a();
                                        if (!skip)
                                        {
                                          return base.Gc(property);
                                        }
                                        // LogLevel is also passed to the oauth helper when it is
                                        // set, and then always handled by the base as well.
                                        oauth.m(property);
                                        return base.Gc(property);
                                      }
                                      return base.Gc(property);
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    return "";
  }

  /// <summary>
  /// Copies the selected item. A selected resource is required, and at least one of newName or
  /// parentId must be given, otherwise 604 is thrown. The copy itself runs asynchronously on the
  /// server, and its monitor URL ends up in CopyStatusUrl.
  /// </summary>
  public void n (string parentId, string newName)
  {
    RequireSelectedResource();

    bool given = newName != null && ((Ozk) this).U(newName) != 0 || parentId != null && ((Ozk) this).U(parentId) != 0;
    if (!given)
    {
      throw new WIk(604, "At least one of NewName or ParentId must be specified when calling this method.");
    }

    CopyOrMove(parentId, newName, true);
  }

  /// <summary>
  /// Creates a folder named folderName under the selected item, or under the drive root when
  /// nothing is selected, by building the "children" URL and posting a body with name, folder {}
  /// and the optional fileSystemInfo. The value found at /json/id in the response is returned.
  /// </summary>
  public string Lg (string folderName)
  {
    base.n(folderName, "FolderName must be specified when calling this method.");

    WLk url = new WLk();
    this.BuildSelectedItemUrl("children", "", url);

    UpdateConflictBehavior();
    this.a();

    base.j.xt();

    // Only "rename" or "fail" is written here; the "replace" branch computed by
    // UpdateConflictBehavior is not used for folders.
    base.j.d("@microsoft.graph.conflictBehavior", renameIfExists ? "rename" : "fail", 2);
    base.j.d("name", folderName, 2);

    // fileSystemInfo is added only when at least one client time is set, so a plain create leaves
    // the server's own timestamps in place.
    bool noTimes = clientCreatedTime.l() <= 0 && !(this.clientModifiedTime.l() > 0);
    if (!noTimes)
    {
      base.j.v("fileSystemInfo");
      base.j.xt();
      this.C("createdDateTime", clientCreatedTime.R(), 2);
      this.C("lastModifiedDateTime", this.clientModifiedTime.R(), 2);
      base.j.xh();
    }

    base.j.d("folder", "{}", 0);
    base.j.xh();

    m(url.R(), 2, base.j.x());

    v("/json/id");
    string id = base.J();

    return id;
  }

  /// <summary>
  /// Issues m with code 6 and an empty body on the selected item's own URL, with no action segment.
  /// </summary>
  public void bY ()
  {
    RequireSelectedResource();

    WLk url = new WLk();

    this.BuildSelectedItemUrl("", "", url);

    m(url.R(), 6, "");
  }

  /// <summary>
  /// Fetches the selected item's metadata first to learn its type and size. An item whose AF() is
  /// not 0 is rejected with 607, and the size read from the metadata is passed to DownloadContent.
  /// </summary>
  public void bn ()
  {
    RequireSelectedResource();

    dOO resource = new dOO();

    a(i(), E(), relativePath.R(), resource);

    bool isFile = resource.AF() == 0;
    if (!isFile)
    {
      throw new WIk(607, "The currently selected resource is a folder and cannot be downloaded.");
    }

    this.DownloadContent(resource.Z());
  }

  /// <summary>
  /// Lists either the items shared with the user (mode 3) or the children of the selected item
  /// (mode 1), continuing from listNextLink when one is stored.
  /// </summary>
  public void bv ()
  {
    ListResources(listSharedResources ? 3 : 1, "");
  }

  /// <summary>
  /// Updates the metadata of the selected item, which must already be in the resources list. For a
  /// file, the response is parsed into a new dOO and its content is uploaded as a replacement
  /// (isNew false).
  /// </summary>
  public void bo ()
  {
    RequireSelectedResource();

    dOO resource = FindResource(remoteId.R(), remotePath.R());

    WLk message;

    dOO updated;

    bool found = !(resource == null);
    if (!found)
    {
      message = new WLk();
      message.J("Could not find an item in the Resource");
      // The two appended pieces form "Resources collection property", followed by "id" or "path"
      // depending on which selector is set.
      message.T("s collection property");

      WLk target = message;
      string format = " with the specified resource %s.";
      object[] args = new object[1];
      args[0] = remoteId.l() > 0 ? "id" : "path";

      target.T(format, args);

      throw new WIk(604, message.R());
    }

    this.UpdateResource(resource);
    found = resource.AF() == 0;
    if (found)
    {
      updated = new dOO();
      this.ParseResource("/json", updated);
      UploadResource(updated, false);
    }
  }

  /// <summary>
  /// Uploads content as a new file named fileName under the selected item, or under the drive root
  /// when nothing is selected, and returns the value found at /json/id in the response.
  /// </summary>
  public string Ld (string fileName)
  {
    base.n(fileName, "FileName must be specified when calling this method.");

    dOO resource = new dOO();
    resource.xc(fileName);

    UploadResource(resource, true);

    v("/json/id");

    string id = base.J();

    return id;
  }

  protected internal virtual void Lk (dOg drive)
  {
    this.drives.Add((object) drive);
  }

  protected internal virtual void bJ ()
  {
    this.drives.Clear();
  }

  protected internal virtual void LF (dOO resource)
  {
    resources.Add((object) resource);
  }

  protected internal virtual void bU ()
  {
    resources.Clear();
  }

  protected internal virtual int bF ()
  {
    int count = resources.Count;

    return count;
  }

  protected internal virtual dOO LC (int index)
  {
    dOO resource = (dOO) resources[index];

    return resource;
  }

  /// <summary>
  /// Forwards to N, which raises the event on the listener when there is one.
  /// </summary>
  protected internal virtual void F
      (string ae, string af, string ah, int ai, string aj, string ak)
  {
    N(ae, af, ah, ai, aj, ak);
  }

  /// <summary>
  /// Appends a drive-relative path to url using Graph's colon syntax. Backslashes become "/", a ":"
  /// is added when TF does not find one in url, and exactly one "/" is kept at the join. For
  /// example "/me/drive/root" with "docs\a.txt" becomes "/me/drive/root:/docs/a.txt". An empty path
  /// leaves url unchanged.
  /// </summary>
  private void AppendPath (string path, WLk url)
  {
    WLk part;

    bool notEmpty = !(((Ozk) this).U(path) == 0);
    if (notEmpty)
    {
      part = new WLk();

      part.J(path);
      part.m();
      part.xB("\\\\", "/");
      part.xB("\\", "/");

      bool check = url.TF(":");
      if (!check)
      {
        url.o(':');
      }

      // When url ends in "/" and part starts with "/", one character is removed from part; when
      // neither has one, a "/" is added between them.
      check = !url.TT("/") || !part.Tk("/");
      if (!check)
      {
        part.E(1);
      }
      else
      {
        check = url.TT("/") || part.Tk("/");
        if (!check)
        {
          url.o('/');
        }
      }

      url.To(part.R());
    }
  }

  /// <summary>
  /// Picks the drive prefix by priority: DriveId, then GroupId, then SiteId, then UserId, and
  /// "/me/drive" when none is set. A set driveId wins even when a group or site is also given.
  /// </summary>
  private void BuildDriveUrl (WLk url)
  {
    bool skip = this.driveId.l() <= 0;
    if (!skip)
    {
      url.J("/drives/");
      url.To(this.driveId.R());
    }
    else
    {
      skip = groupId.l() <= 0;
      if (!skip)
      {
        url.J("/groups/");
        url.To(groupId.R());
        url.T("/drive");
      }
      else
      {
        skip = siteId.l() <= 0;
        if (!skip)
        {
          url.J("/sites/");
          url.To(siteId.R());
          url.T("/drive");
        }
        else
        {
          skip = userId.l() <= 0;
          if (!skip)
          {
            WLk target = url;
            string format = "/users/%s/drive";
            object[] args = new object[1];
            args[0] = userId.R();

            target.P(format, args);
          }
          else
          {
            url.J("/me/drive");
          }
        }
      }
    }
  }

  /// <summary>
  /// Addresses the selected item, combining RemoteId or RemotePath with RelativePath.
  /// </summary>
  private void BuildSelectedItemUrl (string action, string extraPath, WLk url)
  {
    BuildUrl(action, i(), E(), relativePath.R(), extraPath, url);
  }

  private void BuildItemUrl (string action, string id, string path, WLk url)
  {
    BuildUrl(action, id, path, "", "", url);
  }

  /// <summary>
  /// Builds the drive URL and then the item part: by id as "/items/{id}" plus subPath, by path as
  /// "/root" plus the path, by special folder as "/special/{name}" plus subPath, or "/root" when
  /// none is given. extraPath and the action follow. With only a path "docs/a.txt" and action
  /// "content" the result is "/me/drive/root:/docs/a.txt:/content".
  /// </summary>
  private void BuildUrl
      (string action, string id, string path, string subPath, string extraPath, WLk url)
  {
    this.BuildDriveUrl(url);

    bool skip = ((Ozk) this).U(id) <= 0;
    if (!skip)
    {
      url.T("/items/");
      url.To(id);
      AppendPath(subPath, url);
    }
    else
    {
      skip = ((Ozk) this).U(path) <= 0;
      if (!skip)
      {
        url.T("/root");
        AppendPath(path, url);
      }
      else
      {
        skip = this.specialFolder.l() <= 0;
        if (!skip)
        {
          WLk target = url;
          string format = "/special/%s";
          object[] args = new object[1];
          args[0] = this.specialFolder.R();

          target.T(format, args);
          AppendPath(subPath, url);
        }
        else
        {
          url.T("/root");
        }
      }
    }

    AppendPath(extraPath, url);

    skip = ((Ozk) this).U(action) <= 0;
    if (!skip)
    {
      // Inside a colon path, a trailing "/" is dropped and a ":" closes the path before the
      // action, as Graph's path addressing expects.
      skip = !url.TF(":");
      if (!skip)
      {
        skip = !url.TT("/");
        if (!skip)
        {
          url.s(0, url.l() - 1);
        }
        url.o(':');
      }

      skip = url.TT("/");
      if (!skip)
      {
        url.o('/');
      }

      url.T(action);
    }
  }

  /// <summary>
  /// Builds and sends a copy request (copy true, action "copy") or an update of the parent and name
  /// (copy false, no action). The parentReference and name are written into the body. For a copy,
  /// the "Prefer: respond-async" header is added only for this request, and the Location response
  /// header must supply the copy monitor URL.
  /// </summary>
  private void CopyOrMove (string parentId, string newName, bool copy)
  {
    WLk url = new WLk();
    WLk headers = new WLk();
    WLk savedHeaders = new WLk();

    savedHeaders.J(fM());

    WLk savedDriveId, targetId;

    headers.J(fM());

    bool skip = !copy;
    if (!skip)
    {
      // A newline is added only when the existing header text does not already end in CRLF, so the
      // new header line never joins the previous one.
      skip = headers.l() <= 0 || headers.TT("\r\n");
      if (!skip)
      {
        headers.T("\r\n");
      }

      headers.T("Prefer: respond-async\r\n");
    }

    this.BuildSelectedItemUrl(copy ? "copy" : "", "", url);

    UpdateConflictBehavior();
    this.a();

    base.j.xt();

    base.j.d("@microsoft.graph.conflictBehavior", conflictBehavior.R(), 2);

    skip = !copy;
    if (!skip)
    {
      this.C("name", newName, 2);
    }

    skip = ((Ozk) this).U(parentId) <= 0;
    if (!skip)
    {
      savedDriveId = new WLk();
      targetId = new WLk();
      targetId.J(parentId);

      base.j.v("parentReference");
      base.j.xt();
      // When copying to another drive, driveId is switched to CopyToDrive while ResolveRootId
      // runs, so that "root" resolves to the target drive's root id. The finally block puts the
      // original driveId back even if the lookup throws.
      skip = !copy || !(copyToDrive.l() > 0);
      if (!skip)
      {
        base.j.d("driveId", copyToDrive.R(), 2);
        savedDriveId.J(this.driveId.R());
        this.driveId.J(copyToDrive.R());
      }

      try
      {
        this.ResolveRootId(targetId);
      }
      finally
      {
        skip = !copy || !(copyToDrive.l() > 0);
        if (!skip)
        {
          this.driveId.J(savedDriveId.R());
        }
      }

      base.j.d("id", targetId.R(), 2);
      base.j.xh();
    }

    base.j.xh();

    // The extra header is set only around this request; the finally block restores the earlier
    // headers whether or not m throws.
    try
    {
      this.Vt(headers.R());

      m(url.R(), copy ? 2 : 7, base.j.x());
    }
    finally
    {
      this.Vt(savedHeaders.R());
    }

    skip = !copy;
    if (!skip)
    {
      copyStatusUrl.J(this.Pd("Location"));

      skip = !(copyStatusUrl.l() == 0);
      if (!skip)
      {
        throw new WIk(600, "Server did not return copy status monitor URL.");
      }
    }
  }

  /// <summary>
  /// Downloads the selected item's "content" into the configured output. A Range header is added
  /// when efb is above 0 or eey is set; Pn fills the range text. Headers are restored and xV is
  /// called in the finally block, before U is applied to contentBuffer.
  /// </summary>
  private void DownloadContent (long size)
  {
    WLk url = new WLk();
    WLk headers = new WLk();
    WLk savedHeaders = new WLk();
    WLk range = new WLk();
    savedHeaders.J(fM());

    try
    {
      this.BuildSelectedItemUrl("content", "", url);

      this.Ps(true);

      bool noRange = efb <= 0L && !(eey.l() > 0);
      if (!noRange)
      {
        headers.J(fM());

        noRange = headers.l() <= 0 || headers.TT("\r\n");
        if (!noRange)
        {
          headers.T("\r\n");
        }

        this.Pn(range);

        headers.T("Range: ");
        headers.k(range.x());
        headers.T("\r\n");

        this.Vt(headers.R());
      }

      this.C(true, size);

      this.d(url.R(), 1, "", false);
    }
    finally
    {
      this.Vt(savedHeaders.R());
      xV();
    }

    U(contentBuffer, true);
  }

  /// <summary>
  /// Linear scan. For each item the id is tested when one is given, otherwise the path. Returns
  /// null when nothing matches.
  /// </summary>
  private dOO FindResource (string id, string path)
  {
    bool byId = ((Ozk) this).U(id) > 0;

    int count = bF();
    for (int index = 0; index < count; index++)
    {
      dOO resource = this.LC(index);

      bool skip = !byId || ((Ozk) this).n(id, resource.T()) != 0;
      if (!skip)
      {
        return resource;
      }

      skip = byId || !(((Ozk) this).n(path, resource.m()) == 0);
      if (!skip)
      {
        return resource;
      }
    }

    return null;
  }

  /// <summary>
  /// Fetches one item's metadata by id, by path, or by the root when both are empty, with subPath
  /// appended, and parses the response root /json into resource.
  /// </summary>
  protected internal void a
      (string id, string path, string subPath, dOO resource)
  {
    WLk url = new WLk();

    BuildUrl("", id, path, subPath, "", url);

    m(url.R(), 1, "");

    this.ParseResource("/json", resource);
  }

  private void ListSubSites (WLk result)
  {
    WLk url = new WLk();
    IIk ids = new IIk();

    url.J("/sites");

    bool skip = siteId.l() <= 0;
    if (!skip)
    {
      WLk target = url;
      string format = "/%s/sites";
      object[] args = new object[1];
      args[0] = siteId.R();

      target.T(format, args);
    }
    else
    {
      Y("search", "");
    }

    Y("$select", "id");

    m(url.R(), 1, "");

    v("/json/value");
    int count = Q();

    while (count > 0)
    {
      // Response array positions are 1-based here, so the loop runs from 1 to count inclusive.
      for (int index = 1; index <= count; index++)
      {
        s("/json/value", index, "/id");
        ids.v(base.J());
      }

      skip = !x("/json/@odata.nextLink", url);
      if (!skip)
      {
        absoluteUrl = rebuildQuery = true;
        m(url.R(), 1, "");
        count = Q();
      }
      else
      {
        count = 0;
      }
    }

    w(ids, ";", result);
  }

  private void ListUserGroups (WLk result)
  {
    WLk url = new WLk();
    IIk ids = new IIk();

    bool skip = userId.l() <= 0;
    if (!skip)
    {
      WLk target = url;
      string format = "/users/%s/memberOf";
      object[] args = new object[1];
      args[0] = userId.R();

      target.P(format, args);
    }
    else
    {
      url.J("/me/memberOf");
    }

    Y("$select", "id");

    m(url.R(), 1, "");

    v("/json/value");
    int count = Q();

    while (count > 0)
    {
      for (int index = 1; index <= count; index++)
      {
        s("/json/value", index, "/@odata.type");

        skip = !(((Ozk) this).n("#microsoft.graph.group", base.J()) == 0);
        if (!skip)
        {
          s("/json/value", index, "/id");
          ids.v(base.J());
        }
      }

      skip = !x("/json/@odata.nextLink", url);
      if (!skip)
      {
        absoluteUrl = rebuildQuery = true;
        m(url.R(), 1, "");
        count = Q();
      }
      else
      {
        count = 0;
      }
    }

    w(ids, ";", result);
  }

  /// <summary>
  /// Sends one page request for a listing mode: 0 is delta, 1 is children, 2 is search with query,
  /// and 3 is shared items. A stored continuation link for the mode is used when present. After
  /// parsing, the next or delta link from the response is stored for the next call.
  /// </summary>
  private void ListResources (int mode, string query)
  {
    WLk url = new WLk();

    bool isNextPage = true;

    bool skip;

    switch (mode)
    {
    case 0:
      // A change marker of "latest" is replaced by a token=latest query on a fresh delta request
      // and is not used as a URL.
      skip = !nextChangeMarker.TX("latest");
      if (!skip)
      {
        Y("token", "latest");
        nextChangeMarker.h();
      }

      skip = nextChangeMarker.l() <= 0;
      if (!skip)
      {
        url.J(nextChangeMarker.R());
      }
      else
      {
        skip = deltaLink.l() <= 0;
        if (!skip)
        {
          url.J(deltaLink.R());
        }
        else
        {
          BuildItemUrl("delta", "", "", url);
          isNextPage = false;
        }
      }

      break;
    case 1:
      skip = listNextLink.l() <= 0;
      if (!skip)
      {
        url.J(listNextLink.R());
      }
      else
      {
        this.BuildSelectedItemUrl("children", "", url);
        isNextPage = false;
      }

      break;
    case 3:
      skip = listNextLink.l() <= 0;
      if (!skip)
      {
        url.J(listNextLink.R());
      }
      else
      {
        skip = userId.l() <= 0;
        if (!skip)
        {
          WLk target = url;
          string format = "/users/%s/drive/sharedWithMe";
          object[] args = new object[1];
          args[0] = userId.R();

          target.P(format, args);
        }
        else
        {
          url.J("/me/drive/sharedWithMe");
        }

        isNextPage = false;
      }

      break;
    case 2:
      skip = searchNextLink.l() <= 0;
      if (!skip)
      {
        url.J(searchNextLink.R());
      }
      else
      {
        this.BuildSelectedItemUrl("search", "", url);

        url.T("(q='");
        url.To(query);
        url.T("')");

        isNextPage = false;
      }

      break;
    }

    // $top is sent only on the first page; continuation links are used unchanged, and they already
    // carry the paging state.
    skip = isNextPage || !(maxResults > 0);
    if (!skip)
    {
      Q("$top", maxResults);
    }

    // Stored links are absolute and carry their own query, so both flags are set for them and
    // BuildRequestUrl uses them as they are.
    absoluteUrl = rebuildQuery = isNextPage;
    m(url.R(), 1, "");

    // Resources are kept and the page is appended only when eer is true, the previous call used
    // the same mode and this is a continuation; in every other case the list is emptied first.
    skip = !eer || lastListMode != mode ? false : isNextPage;
    if (!skip)
    {
      bU();
    }

    ParseResources();

    switch (mode)
    {
    case 0:
      // Graph returns either a nextLink or a deltaLink. If a nextLink comes back, g stores it and
      // clears deltaLink, and the empty R call that follows leaves the marker alone. If a
      // deltaLink comes back, g("") clears the marker and R stores the link.
      g(base.F("/json/@odata.nextLink") ? base.J() : "");
      this.R(base.F("/json/@odata.deltaLink") ? base.J() : "");
      break;
    case 1:
    case 3:
      this.s(base.F("/json/@odata.nextLink") ? base.J() : "");
      break;
    case 2:
      this.P(base.F("/json/@odata.nextLink") ? base.J() : "");
      break;
    }

    lastListMode = mode;
  }

  /// <summary>
  /// Parses every entry of /json/value into a new dOO, adds it to resources and raises O with its
  /// fields. For shared listings each entry's details are read from its remoteItem member.
  /// </summary>
  private void ParseResources ()
  {
    WLk path = new WLk();

    v("/json/value");

    int count = Q();
    for (int index = 1; index <= count; index++)
    {
      dOO resource = new dOO();

      WLk target = path;
      string format = listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]";
      object[] args = new object[1];
      args[0] = index;

      target.P(format, args);

      this.ParseResource(path.R(), resource);
      this.LF(resource);

      O(resource.T(), resource.Y(), resource.m(), resource.w(), resource.AF(), resource.o(), resource.B(), resource.Z(), resource.U()
        , resource.k());
    }
  }

  /// <summary>
  /// Copies the item fields found under path into resource; a missing member leaves the matching
  /// field untouched. deleted and the file-or-folder type are set in every case: the type is 0 when
  /// a /file member exists and 1 otherwise.
  /// </summary>
  private void ParseResource (string path, dOO resource)
  {
    WLk parentPath = new WLk();

    bool skip = !base.J(path, "/folder/childCount");
    if (!skip)
    {
      resource.B(base.k());
    }

    skip = !base.J(path, "/fileSystemInfo/createdDateTime");
    if (!skip)
    {
      resource.x(base.J());
    }

    skip = !base.J(path, "/fileSystemInfo/lastModifiedDateTime");
    if (!skip)
    {
      resource.T(base.J());
    }

    skip = !base.J(path, "/file/hashes/crc32Hash");
    if (!skip)
    {
      resource.k(base.J());
    }

    skip = !base.J(path, "/createdDateTime");
    if (!skip)
    {
      resource.h(base.J());
    }

    resource.P(base.J(path, "/deleted"));

    skip = !base.J(path, "/description");
    if (!skip)
    {
      resource.F(base.J());
    }

    skip = !base.J(path, "/parentReference/driveId");
    if (!skip)
    {
      resource.J(base.J());
    }

    skip = !base.J(path, "/eTag");
    if (!skip)
    {
      resource.s(base.J());
    }

    skip = !base.J(path, "/id");
    if (!skip)
    {
      resource.l(base.J());
    }

    skip = !base.J(path, "/file/mimeType");
    if (!skip)
    {
      resource.xB(base.J());
    }

    skip = !base.J(path, "/lastModifiedDateTime");
    if (!skip)
    {
      resource.xx(base.J());
    }

    skip = !base.J(path, "/name");
    if (!skip)
    {
      resource.xc(base.J());
    }

    skip = !base.J(path, "/parentReference/id");
    if (!skip)
    {
      resource.xI(base.J());
    }

    // The full path starts out empty, so an item without parentReference/path ends up with no full
    // path.
    resource.xT("");

    skip = !base.J(path, "/parentReference/path");
    if (!skip)
    {
      parentPath.J(base.J());
      // xW receives the text after the ':' in parentReference/path. When parentPath is not empty,
      // s() and Y() are then joined with "/" and stored through xT.
      resource.xW(parentPath.TJ(parentPath.TY(':') + 1));

      skip = parentPath.l() <= 0;
      if (!skip)
      {
        WLk target = parentPath;
        string format = "%s/%s";
        object[] args = new object[2];
        args[0] = resource.s();
        args[1] = resource.Y();

        target.P(format, args);
        resource.xT(parentPath.R());
      }
    }

    skip = !base.J(path, "/file/hashes/quickXorHash");
    if (!skip)
    {
      resource.xk(base.J());
    }

    skip = !base.J(path, "/file/hashes/sha1Hash");
    if (!skip)
    {
      resource.xh(base.J());
    }

    skip = !base.J(path, "/size");
    if (!skip)
    {
      resource.xe(base.R());
    }

    resource.xP(base.J(path, "/file") ? 0 : 1);

    skip = !base.J(path, "/webUrl");
    if (!skip)
    {
      resource.xF(base.J());
    }

    // Tries hash indices 2, 1 and 0 in that order and stops at the first where E() yields text. If
    // none does, a(0) is the last value applied.
    for (int hashIndex = 2; hashIndex >= 0; hashIndex--)
    {
      resource.a(hashIndex);
      skip = ((Ozk) this).U(resource.E()) <= 0;
      if (!skip)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Reads the session expiry and the first entry of nextExpectedRanges. The text before the "-" is
  /// stored in efb as the next byte offset. A range with no dash, or one starting with a dash,
  /// throws 600.
  /// </summary>
  private void ParseUploadSession ()
  {
    WLk range = new WLk();

    base.E.m("/json/expirationDateTime");
    uploadExpDate.J(base.E.B());

    base.E.m("/json/nextExpectedRanges/[1]");
    range.J(base.E.B());

    int dash = range.TY('-');
    bool invalid = dash <= 0;
    if (!invalid)
    {
      range.s(0, dash);
      efb = range.U();
    }
    else
    {
      throw new WIk(600, "Could not parse upload response.");
    }
  }

  /// <summary>
  /// Picks "rename" when RenameIfExists is set, otherwise "replace" when base.i is true, otherwise
  /// "fail".
  /// </summary>
  private void UpdateConflictBehavior ()
  {
    conflictBehavior.J(renameIfExists ? "rename" : base.i ? "replace" : "fail");
  }

  /// <summary>
  /// Creates a Graph upload session. A new file is addressed by its name under the selected item,
  /// and an existing one by its own path. For an existing file the request sends If-Match with the
  /// item's U() value and forces "replace". Both expirationDateTime and uploadUrl must appear in
  /// the response, otherwise 600 is thrown.
  /// </summary>
  private void CreateUploadSession (dOO resource, bool isNew)
  {
    WLk url = new WLk();

    WLk headers = new WLk();
    WLk savedHeaders = new WLk();

    savedHeaders.J(fM());
    headers.J(fM());

    bool skip = headers.l() <= 0 || headers.TT("\r\n");
    if (!skip)
    {
      headers.T("\r\n");
    }

    skip = isNew || !(((Ozk) this).U(resource.U()) > 0);
    if (!skip)
    {
      WLk target = headers;
      string format = "If-Match: %s\r\n";
      object[] args = new object[1];
      args[0] = resource.U();

      target.T(format, args);
    }

    skip = !isNew;
    if (!skip)
    {
      this.BuildSelectedItemUrl("createUploadSession", resource.Y(), url);
    }
    else
    {
      BuildItemUrl("createUploadSession", "", resource.m(), url);
    }

    UpdateConflictBehavior();
    this.a();

    base.j.xt();
    base.j.v("item");
    base.j.xt();

    base.j.d("@microsoft.graph.conflictBehavior", isNew ? conflictBehavior.R() : "replace", 2);

    skip = !isNew;
    if (!skip)
    {
      base.j.d("name", resource.Y(), 2);

      skip = clientCreatedTime.l() <= 0 && !(this.clientModifiedTime.l() > 0);
      if (!skip)
      {
        base.j.v("fileSystemInfo");
        base.j.xt();
        this.C("createdDateTime", clientCreatedTime.R(), 2);
        this.C("lastModifiedDateTime", this.clientModifiedTime.R(), 2);
        base.j.xh();
      }
    }

    // Two closes end the nested "item" object and then the outer body.
    base.j.xh();
    base.j.xh();

    try
    {
      this.Vt(headers.R());

      m(url.R(), 2, base.j.x());
    }
    finally
    {
      this.Vt(savedHeaders.R());
    }

    skip = x("/json/expirationDateTime", uploadExpDate) && x("/json/uploadUrl", uploadUrl);
    if (!skip)
    {
      throw new WIk(600, "Failed to create upload session.");
    }
  }

  /// <summary>
  /// Leaves id untouched unless TX matches "root". In that case it queries the drive's root item
  /// with $select=id and replaces "root" with the actual id.
  /// </summary>
  private void ResolveRootId (WLk id)
  {
    WLk url;

    bool isRoot = id.TX("root");
    if (!isRoot)
    {
      return;
    }

    url = new WLk();
    this.BuildDriveUrl(url);

    url.T("/root");

    Y("$select", "id");

    m(url.R(), 1, "");

    v("/json/id");
    id.J(base.J());
  }

  /// <summary>
  /// Uploads contentBuffer, or a temp file written from it, for resource. It returns early for
  /// folders, and for an existing file with no content. Zero bytes go to the "content" URL
  /// directly; otherwise an upload session is created, except when resuming, and the data is sent
  /// in one piece or in chunks when efd is set. Temp file, content type, headers and timeout are
  /// cleaned up in finally.
  /// </summary>
  private void UploadResource (dOO resource, bool isNew)
  {
    WLk tempFile;

    bool tempFileCreated;

    long size;

    WLk savedContentType, savedHeaders;
    int savedTimeout;

    WLk url;

    // Resuming (efd set and efb above 0) needs a stored uploadUrl; without one 609 is thrown
    // before anything is sent.
    bool skip = !efd || efb <= 0L || uploadUrl.l() != 0;
    if (!skip)
    {
      throw new WIk(609, "ResumeURL must be set before attempting to resume an"
        + " upload.");
    }

    xy();

    tempFile = new WLk();
    tempFileCreated = false;
    size = this.PH(contentBuffer);

    // Continues only for a file with content, or a new file: for example, an existing file with
    // size 0 returns here after the metadata update in bo.
    skip = resource.AF() == 0 && (size != 0L ? true : isNew);
    if (!skip)
    {
      return;
    }

    skip = size <= 0L && eff == null || !xQ();
    if (!skip)
    {
      Px(tempFile);
      g(tempFile.R(), true, contentBuffer, eff);

      tempFileCreated = true;
      size = this.Pk(tempFile.R());
    }

    savedContentType = new WLk();
    savedHeaders = new WLk();
    savedTimeout = AZ();
    try
    {
      savedContentType.J(fX());
      savedHeaders.J(fM());

      xC();

      // base.A stays true for the whole upload so that pp skips its xC call between requests; the
      // finally block sets it back to false.
      base.A = true;

      skip = !(size == 0L);
      if (!skip)
      {
        url = new WLk();
        this.BuildSelectedItemUrl("content", resource.Y(), url);

        UpdateConflictBehavior();
        // For the direct zero-byte request, conflictBehavior is passed through Y instead of a JSON
        // body.
        Y("@microsoft.graph.conflictBehavior", conflictBehavior.R());

        this.yI("application/octet-stream");
        try
        {
          this.PA(0L);

          m(url.R(), 5, "");
        }
        finally
        {
          xU();
        }
      }
      else
      {
        // A resume (efd with efb above 0) continues the existing session, so no new session is
        // created.
        skip = efd && efb > 0L;
        if (!skip)
        {
          this.CreateUploadSession(resource, isNew);
        }

        this.yI("application/octet-stream");
        skip = !efd;
        if (!skip)
        {
          this.kt(0);
          Y(size, contentBuffer, tempFile.R());
        }
        else
        {
          UploadInOnePiece(size, tempFile.R());
        }
      }
    }
    finally
    {
      skip = !tempFileCreated;
      if (!skip)
      {
        this.Pm(tempFile.R());
      }

      this.yI(savedContentType.R());
      this.Vt(savedHeaders.R());
      this.kt(savedTimeout);

      base.A = false;

      fr();
    }
  }

  /// <summary>
  /// Operations on an existing item need RemoteId or RemotePath; otherwise 604 is thrown before any
  /// request is made.
  /// </summary>
  private void RequireSelectedResource ()
  {
    bool selected = remoteId.l() != 0 || remotePath.l() != 0;
    if (!selected)
    {
      throw new WIk(604, "A resource must be selected using RemoteId or "
        + "RemotePath before attempting"
        + " this operation.");
    }
  }

  /// <summary>
  /// Sends the item's name, description, parent and optional client times using code 7 on the item
  /// URL, with If-Match when the item has a U() value. A parent id is preferred; failing that a
  /// path parent is sent as "/drive/root:" followed by s(). The client times are then copied into
  /// resource to match what was sent.
  /// </summary>
  private void UpdateResource (dOO resource)
  {
    WLk url = new WLk();
    WLk headers = new WLk();
    WLk savedHeaders = new WLk();
    WLk parent = new WLk();

    savedHeaders.J(fM());
    headers.J(fM());

    bool skip = headers.l() <= 0 || headers.TT("\r\n");
    if (!skip)
    {
      headers.T("\r\n");
    }

    skip = ((Ozk) this).U(resource.U()) <= 0;
    if (!skip)
    {
      WLk target = headers;
      string format = "If-Match: %s\r\n";
      object[] args = new object[1];
      args[0] = resource.U();

      target.T(format, args);
    }

    BuildItemUrl("", resource.T(), resource.m(), url);

    UpdateConflictBehavior();
    this.a();

    base.j.xt();

    base.j.d("@microsoft.graph.conflictBehavior", conflictBehavior.R(), 2);
    base.j.d("name", resource.Y(), 2);
    this.C("description", resource.w(), 2);

    parent.J(resource.x());
    this.ResolveRootId(parent);

    skip = parent.l() <= 0;
    if (!skip)
    {
      base.j.v("parentReference");
      base.j.xt();

      base.j.d("id", parent.R(), 2);
      base.j.xh();
    }
    else
    {
      skip = ((Ozk) this).U(resource.s()) <= 0;
      if (!skip)
      {
        parent.J("/drive/root:");
        parent.T(resource.s());

        base.j.v("parentReference");
        base.j.xt();

        base.j.d("path", parent.R(), 2);
        base.j.xh();
      }
    }

    skip = clientCreatedTime.l() <= 0 && !(this.clientModifiedTime.l() > 0);
    if (!skip)
    {
      base.j.v("fileSystemInfo");
      base.j.xt();
      this.C("createdDateTime", clientCreatedTime.R(), 2);
      this.C("lastModifiedDateTime", this.clientModifiedTime.R(), 2);
      base.j.xh();
    }

    base.j.xh();

    try
    {
      this.Vt(headers.R());

      m(url.R(), 7, base.j.x());
    }
    finally
    {
      this.Vt(savedHeaders.R());
    }

    skip = clientCreatedTime.l() <= 0;
    if (!skip)
    {
      resource.x(clientCreatedTime.R());
    }

    skip = this.clientModifiedTime.l() <= 0;
    if (!skip)
    {
      resource.T(this.clientModifiedTime.R());
    }
  }

  /// <summary>
  /// Sends the whole content to the session URL with Content-Range "bytes 0-{size-1}/{size}"; for
  /// 10 bytes that is "bytes 0-9/10". It returns without sending when PI(tempFile) is true and
  /// contentBuffer.J() is 0.
  /// </summary>
  private void UploadInOnePiece (long size, string tempFile)
  {
    this.SetContentRange(0L, size - 1L, size);

    bool fromFile = PI(tempFile);
    bool skip = !fromFile || contentBuffer.J() != 0;
    if (!skip)
    {
      return;
    }

    try
    {
      this.PA(size);

      // The session URL is absolute and is sent without the Authorization header; the encoded
      // query is rebuilt from it.
      omitAuthorization = absoluteUrl = encodeQuery = true;

      skip = !fromFile;
      if (!skip)
      {
        pp(uploadUrl.R(), 5, contentBuffer.Y(), contentBuffer.J(), true);
      }
      else
      {
        m(uploadUrl.R(), 5, "");
      }
    }
    finally
    {
      xU();
    }
  }

  /// <summary>
  /// Sends one chunk to the session URL at offset efb. With efb 100, chunk length 50 and total 1000
  /// the header is "bytes 100-149/1000". A status containing "202" means more is expected, and
  /// ParseUploadSession then reloads efb from nextExpectedRanges.
  /// </summary>
  protected internal override void jI (IIW chunk, long total)
  {
    omitAuthorization = absoluteUrl = encodeQuery = true;

    this.SetContentRange(efb, efb + chunk.J() - 1L, total);

    pp(uploadUrl.R(), 5, chunk.Y(), chunk.J(), true);

    efb = total;

    WLk status = new WLk();

    status.J(this.AR());

    bool skip = !status.TF("202");
    if (!skip)
    {
      ParseUploadSession();
    }
  }

  /// <summary>
  /// Builds the header text "Content-Range: bytes first-last/total" ending in CRLF and installs it
  /// through Vt.
  /// </summary>
  private void SetContentRange (long first, long last, long total)
  {
    WLk header = new WLk();

    header.T("Content-Range: bytes ");
    header.m(first);
    header.o('-');
    header.m(last);
    header.o('/');
    header.m(total);
    header.T("\r\n");

    this.Vt(header.R());
  }

  /// <summary>
  /// Builds the request URL. Relative paths get the endpoint plus "/v1.0" in front unless
  /// absoluteUrl is set. Unless rebuildQuery is set, the default parameters and any query already
  /// in the path are re-added as pairs and then written back from efh.
  /// </summary>
  private void BuildRequestUrl (string path, WLk url)
  {
    int index;
    dOd pair;

    int queryStart;
    IIk parts;
    WLk name, value;

    int equalsAt;

    bool skip = absoluteUrl;

    if (!skip)
    {
      url.J(endpoint.R());
      url.T("/v1.0");
    }

    url.T(path);
    // With rebuildQuery set, as for next links, the path, including any query it carries, is used
    // as it is.
    url.C();

    skip = rebuildQuery;
    if (skip)
    {
      return;
    }

    // Default parameters are passed to Y before the path's own query pairs are.
    for (index = 0; index < defaultParams.Count; index++)
    {
      pair = (dOd) defaultParams[index];
      Y(pair.g(), pair.s());
    }

    // The query is removed from url and split on "&", and each part is passed back through Y as a
    // name and value.
    queryStart = url.TY('?');
    skip = queryStart <= -1;
    if (!skip)
    {
      parts = new IIk();
      U(url.TJ(queryStart + 1), "&", parts);

      url.s(0, queryStart);

      name = new WLk();
      value = new WLk();

      for (index = 0; index < parts.x(); index++)
      {
        name.J(parts.Y(index));
        equalsAt = name.TY('=');

        // A part with no "=" or ending in "=" keeps the whole text as the name with an empty
        // value. A part starting with "=" is dropped. For "a=1" the name is "a" and the value is
        // "1".
        skip = equalsAt >= 0 && equalsAt < name.l() - 1;
        if (!skip)
        {
          value.h();
        }
        else
        {
          skip = equalsAt <= 0;
          if (!skip)
          {
            value.J(name.TJ(equalsAt + 1));
            name.s(0, equalsAt);
          }
          else
          {
            continue;
          }
        }

        skip = !encodeQuery;
        if (!skip)
        {
          name.xR();
          value.xR();

          skip = !IWz.Vw(value.x());
          if (!skip)
          {
            value.P(value.x());
          }
        }

        Y(name.R(), value.R());
      }
    }

    // Each efh pair is written as name=value, the first after "?" and the rest after "&"; for
    // example ($top, 10) then ($select, id) gives "?$top=10&$select=id".
    for (index = 0; index < efh.Count; index++)
    {
      pair = (dOd) efh[index];

      url.o(index > 0 ? '&' : '?');
      url.To(pair.g());
      url.o('=');
      url.To(pair.s());
    }
  }

  /// <summary>
  /// Scans the query pairs after "?" for a name matching param through d. It stops at the first
  /// part without an "=" after its start, and returns false when url has no "?".
  /// </summary>
  private bool HasQueryParam (string url, string param)
  {
    WLk name = new WLk();
    WLk rest = new WLk();

    rest.J(url);
    int position = rest.Tq("?");

    bool found = position >= 0;
    if (!found)
    {
      return false;
    }

    rest.E(position + 1);
    while (rest.l() > 0)
    {
      position = rest.Tq("=");
      if (position <= 0)
      {
        break;
      }

      name.k(rest.R(), position);
      name.C();

      found = name.d(param);
      if (found)
      {
        return true;
      }

      position = rest.Tq("&");
      found = position >= 0;
      if (!found)
      {
        rest.h();
      }
      else
      {
        rest.E(position + 1);
      }
    }

    return false;
  }

  /// <summary>
  /// Sends one request. A negative length means all of data. The stored Authorization is reapplied
  /// when the base value is empty; otherwise the oauth token is used when oauth.m() holds,
  /// refreshed through P(false) when oauth.J() is true. With omitAuthorization the base value is
  /// removed for this request and put back afterwards. fr clears the one-shot flags whether or not
  /// sending throws.
  /// </summary>
  protected internal override void pp
      (string url, int method, byte[] data, int length, bool last)
  {
    WLk fullUrl, savedAuthorization;

    bool skip = length >= 0;
    if (!skip)
    {
      length = data.Length;
    }

    skip = omitAuthorization || authorization.l() <= 0 || base.fO().Length != 0;
    if (!skip)
    {
      base.Vp(authorization.R());
    }

    skip = !oauth.m() || omitAuthorization || authorization.l() != 0;
    if (!skip)
    {
      skip = !oauth.J();
      if (!skip)
      {
        oauth.P(false);
      }

      base.Vp(oauth.a());
    }

    fullUrl = new WLk();
    savedAuthorization = new WLk();

    try
    {
      skip = !omitAuthorization;
      if (!skip)
      {
        savedAuthorization.J(base.fO());
        base.Vp("");
      }

      BuildRequestUrl(url, fullUrl);
      this.yC(fullUrl.R());

      Y(data, 0, length);
      J(method, last);
    }
    finally
    {
      skip = savedAuthorization.l() <= 0;
      if (!skip)
      {
        base.Vp(savedAuthorization.R());
      }

      skip = base.A;
      if (!skip)
      {
        xC();
      }

      xI();

      fr();
    }
  }

  /// <summary>
  /// Clears the four one-shot URL and auth flags so they never leak into the next request.
  /// </summary>
  protected internal override void fr ()
  {
    encodeQuery = omitAuthorization = absoluteUrl = rebuildQuery = false;

    base.fr();
  }

  /// <summary>
  /// Turns an error response into an exception and never returns normally. The message reads
  /// "Server Error [code]: message", or "Server Error: message" without a code. Messages mentioning
  /// accessDenied, unauthenticated or Unauthorized give 603 and everything else 600; an unparsable
  /// body gives 600 with a fixed text.
  /// </summary>
  protected internal override void VL (WLk response)
  {
    WLk message = new WLk();

    base.Y();

    bool skip;

    try
    {
      base.E.i(response.R());
      base.E.xK();

      message.J("Server Error");

      skip = !base.F("/json/error/code");
      if (!skip)
      {
        WLk target = message;
        string format = " [%s]: ";
        object[] args = new object[1];
        args[0] = base.J();

        target.T(format, args);
      }
      else
      {
        message.T(": ");
      }

      base.E.m("/json/error/message");
      message.T(base.E.B());
    }
    catch (System.Exception)
    {
      message.J("Unable to parse the response error from the received data.");
    }

    skip = !message.TF("accessDenied")
        && !message.TF("unauthenticated")
        && !message.TF("Unauthorized");

    if (!skip)
    {
      throw new WIk(603, message.R());
    }

    throw new WIk(600, message.R());
  }

  /// <summary>
  /// For a URL that carries a tempauth query parameter, the base Authorization value is cleared
  /// before base.jf handles it.
  /// </summary>
  public override void jf (string url, bool[] handled)
  {
    bool skip = !HasQueryParam(url, "tempauth");
    if (!skip)
    {
      base.Vp("");
    }

    base.jf(url, handled);
  }

        /// <summary>
        /// N, LK and O pass their arguments unchanged to the owner when it implements dLU and
        /// otherwise do nothing.
        /// </summary>
        public void N (string ae, string af, string ah, int ai, string aj, string ak)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
              listener.N(ae, af, ah, ai, aj, ak);
            }
        }

        public override void LK (int ae, int af, bool[] ah)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
              listener.LK(ae, af, ah);
            }
        }

        public virtual void O (string ae, string af, string ah, string ai, int aj, string ak, string al, long an, string aq, bool @as)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
              listener.O(ae, af, ah, ai, aj, ak, al, an, aq, @as);
            }
        }
    }
}
