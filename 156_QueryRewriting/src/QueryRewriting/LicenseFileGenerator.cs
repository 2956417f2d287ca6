/*
 * Requests a license from an HTTP service and saves it as a protected file. ApplyKey reads Name,
 * Email, ProductKey and FileLocation from a RequestContext and passes them to CreateLicenseFile.
 * CreateLicenseFile validates them, builds the request text from driver metadata and those values,
 * and fetches the response through GetLicense. The response must start with "REGEDIT4" before it
 * is written as "<ProviderNamespace>.lic" in the given directory. An empty product key selects a
 * trial request. Every failure surfaces as an exception from SqlExceptionFactory. GetKeyText
 * returns null.
 */
using System;

namespace QueryRewriting
{
    internal sealed class LicenseFileGenerator : IKeyProvider2
    {
        public string GetKeyText()
        {
            string exceptionMessage = null;
            return exceptionMessage;
        }

        public void ApplyKey(RequestContext reqnode)
        {
            CreateLicenseFile(reqnode.aa("Name"),
                            reqnode.aa("Email"),
                            reqnode.aa("ProductKey"),
                            reqnode.aa("FileLocation"));
        }

        public void CreateLicenseFile(string name, string email,
                                    string productkey, string filelocation)
        {
            // An empty product key, as judged by StringUtil2.CZ, marks a trial request, and only
            // trial requests require both name and email. A keyed request may omit both.
            bool trial = StringUtil2.CZ(productkey);
            if (trial)
            {
                if (StringUtil2.CZ(name))
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The 'Name' is required.");
                if (StringUtil2.CZ(email))
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The 'Email' is required.");
            }
            // The location is checked in three steps, each with its own message: it must be
            // non-empty, it must pass StringUtil2.D (reported as not existing), and it must pass
            // StringUtil2.CN (reported as not a directory).
            if (StringUtil2.CZ(filelocation))
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The 'FileLocation' is required.");
            if (!StringUtil2.D(filelocation))
                throw
                    SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The location doesn't exist. '{0}'",
                         filelocation);
            if (!StringUtil2.CN(filelocation))
                throw
                    SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General,
                         "The FileLocation should be a directory name.");


            string prodsuffix = DriverMetadata.ProductAbbreviation;
            string securitycodesuffix = DriverMetadata.BuildNumber;
            string extension = DriverMetadata.ProviderNamespace;
            string _lang = DriverMetadata.GetAttributeValue("Lang");
            // When the "Lang" attribute is empty or equals "en" according to StringUtil2.uQ, the
            // base host is used; any other language code is appended to the host as a path
            // segment.
            string url_host = StringUtil2.CZ(_lang) || StringUtil2.uQ("en", _lang)
                                  ? "lic.vendor.example"
                                  : "lic.vendor.example/" + _lang;

            // licensetype only changes the wording of error messages; the request contents depend
            // on trial directly.
            string licensetype = trial ? "trial license" : "license";
            string nodeid = LicenseCodec.h();
            TextBuilder request = new TextBuilder();
            request.Md("").Md(url_host)
                .Md("/lic/")
                .Md("?prod=").Md(prodsuffix)
                .Md("&nodeid=").Md(nodeid)
                .Md("").Md(securitycodesuffix)
                .Md("&c=").Md("1")
                .Md("&setup=").Md("true");

            // Trial and keyed requests differ in the action parameter "a", and only keyed requests
            // carry the product key as "sno".
            if (trial)
            {
                request.Md("&a=").Md("itrial");
                request.Md("&exp=").Md("0");
            }
            else
            {
                request.Md("&sno=").Md(productkey);
                request.Md("").Md("true");
                request.Md("&a=").Md("xset");
            }
            // Name and email are sent only as a pair. A keyed request that supplies just one of
            // them sends neither.
            if (!StringUtil2.CZ(name) && !StringUtil2.CZ(email))
            {
                request.Md("&name=").Md(name);
                request.Md("&email=").Md(email);
                request.Md("&canemail=").Md("0");
            }

            String licensedata = GetLicense(request.ToString(), licensetype);
            // A response that does not start with "REGEDIT4" is rejected, and the whole response
            // text is placed in the exception message.
            if (!licensedata.StartsWith("REGEDIT4"))
                throw
                    SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid {0} data: {1}", licensetype,
                         licensedata);

            // The file name comes from ProviderNamespace plus ".lic", combined with the directory
            // by StringUtil2.X, so repeated runs target the same file.
            string file = StringUtil2.X(filelocation, extension + ".lic");

            try
            {
                // Any write failure is rewrapped with the license type and the text StringUtil2.xq
                // produces for the original exception.
                ProtectedFile.WriteUtf8Protected(FileProtection.F, licensedata, file, 2, false);
            }
            catch (Exception e)
            {
                throw
                    SqlExceptionFactory.WrapException(ErrorCode.General, e, "Unable to write {0} file: {1}",
                         licensetype, StringUtil2.xq(e));
            }
        }


        private String GetLicense(string url, string licensetype)
        {
            // Only the configuration calls and the Wl call with the URL sit inside the try.
            // Reading the bytes with PC and decoding them with StringUtil2.xy happen afterwards,
            // so their exceptions propagate unwrapped.
            HttpTransfer downloadercls = new HttpTransfer(null, this);
            try
            {
                downloadercls.WM("EncodeURL=true");
                downloadercls.ds(1);
                downloadercls.vc("x-skip-download: true");
                downloadercls.vP(true);
                downloadercls.WM("RaiseProxyReadErrors=false");
                downloadercls.Wl(url.ToString());
            }
            catch (Exception e)
            {
                throw
                    SqlExceptionFactory.WrapException(ErrorCode.General, e, "Unable to download {0} file: {1}",
                         licensetype, StringUtil2.xq(e));
            }
            byte[] result = downloadercls.PC();
            string outdata = StringUtil2.xy(result);
            string lic = (outdata);
            return lic;
        }

        public LicenseFileGenerator()
        {
        }
    }
}
