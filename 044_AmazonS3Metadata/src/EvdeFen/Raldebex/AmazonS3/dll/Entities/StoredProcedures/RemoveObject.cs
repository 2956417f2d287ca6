namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class RemoveObject : StoredProcedure
    {
        internal bool msuccess;
        internal Config config;
        public void Execute(ProcedureParameters args)
        {
            config = args.GetConfig();
            Util.ValidateRegionConfig(args.GetContext(), config, false);
            var bucket = config.GetValue("Bucket");
            var obj = config.GetValue("Object");
            var region = AuthHelper.GenerateFullURLObject(args, config);
            config.SetValue("Region", region);

            var uri = "s3://" + bucket + "/" + obj;
            var hou = new HostedObjectUri(args, config, uri);
            var apiService = StorageServiceFactory.GetInstance().Create(hou);
            // The result is also kept in the msuccess field after Execute returns.
            msuccess = apiService.DeleteObject(new ObjectRequest(ObjectType.File, hou.GetObjectPath()));
            args.Flush();

            if (msuccess)
            {
                args.Set("Status", "Success");
            }

            args.ForceCallback();
        }

        public string GetDescription()
        {
            string s = null;
            return s;
        }
    }
}
