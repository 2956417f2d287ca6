/*
 * S3 upload job. uX adds the stage's region, resource path, bucket, AWS credentials, object name
 * and virtual hosting to the base settings. Vm uploads the data to the object name plus any
 * suffix, and skips it when overwrite is off and Gjj.v finds the target.
 */
namespace owo220a
{
	internal sealed class Gdj : Gdp
	{
		public Gdj(bool overwrite, string target, Um data, GTB stage, dG connection)
			: base(overwrite, target, data, stage, connection)
		{
		}

		public override string nB()
		{
			return "S3Uploader";
		}

		protected internal override VWX uX()
		{
			VWX settings = base.uX();
			settings.nT("_s3region", e.C);
			settings.nT("_s3resourcepath", e.u);
			settings.nT("_s3bucket", e.B);
			settings.nT("_s3accesskey", e.J.C("AWS_ID"));
			settings.nT("_s3secretkey", e.J.C("AWS_SECRET_KEY"));
			settings.nT("_s3securitytoken", e.J.C("AWS_TOKEN"));
			settings.nT("_uploadobjectidentifier", X);
			settings.nT("UseVirtualHosting", "True");
			return settings;
		}

		protected internal override void Vm(VWX settings)
		{
			string target = X;
			if (!IF.Uq(H))
			{
				target += H;
			}
			if (!dal)
			{
				if (!Gjj.v(settings, target))
				{
					Gjj.a(target, settings, W);
				}
				else
				{
					// dam makes Td report the file as Skipped.
					dam = true;
				}
			}
			else
			{
				Gjj.a(target, settings, W);
			}
		}
	}
}
