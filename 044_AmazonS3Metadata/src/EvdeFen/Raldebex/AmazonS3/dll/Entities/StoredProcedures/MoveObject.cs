/*
 * Moves an object by running CopyObject and then RemoveObject as nested procedures on the same
 * config. The source is deleted only after the copy reports "Success". Copy and delete failures
 * are raised as ServiceExceptions with separate messages.
 */
using System;

namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class MoveObject : StoredProcedure
    {
        internal Config config;
        public void Execute(ProcedureParameters args)
        {
            this.config = args.GetConfig();
            Util.ValidateRegionConfig(args.GetContext(), this.config, false);
            var copy = args.ExecNested(new CopyObject(), this.config);

            // A null, empty or non-success copy result aborts before anything is deleted.
            if (copy != null && copy.Length > 0 && Util.EqualsIgnoreCase(copy[0].GetValue("Status"), "Success"))
            {
                // RemoveObject reads Bucket and Object, so the source values are copied into those
                // keys before deletion.
                config.SetValue("Bucket", config.GetValue("BucketSource"));
                config.SetValue("Object", config.GetValue("ObjectSource"));
                try
                {
                    var delete = args.ExecNested(new RemoveObject(), this.config);
                    if (copy != null && copy.Length > 0 && Util.EqualsIgnoreCase(delete[0].GetValue("Status"), "Success"))
                    {
                        args.Set("Status", "Success");
                    }

                    args.ForceCallback();
                }
                catch (Exception)
                {
                    throw new ServiceException("MoveObject", "The object could not be deleted from the source bucket!");
                }
            }
            else
            {
                throw new ServiceException("MoveObject", "The object could not be copied from the source bucket to the specified destination!");
            }
        }

        public string GetDescription()
        {
            string s = null;
            return s;
        }
    }
}
