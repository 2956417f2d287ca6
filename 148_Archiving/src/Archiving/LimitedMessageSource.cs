/*
 * A message source that writes entries to a MessageSink2 while a level limit and the sink allow
 * it. IsEnabled accepts level -1 or any level up to Level, and only while a sink is attached.
 * Detach clears the sink, so IsOpen and IsEnabled return false afterwards.
 */
namespace Archiving
{
	internal class LimitedMessageSource : MessageSource
	{

    private MessageSink2 sink;

    public LimitedMessageSource ( MessageSink2 sink, int level, string name ) : base(null, name)
    {
      this.sink = sink;
      this.Level = level;
    }

    protected override bool IsOpen ( )
    {
      bool result = this.sink != null;
      return result;
    }

    /// <summary>
    /// Writes only the message text; the level is not added to the output.
    /// </summary>
    protected override void WriteEntry ( int level, string message )
    {
      this.sink.Write(message);
    }

    protected override CertificateInfo PrepareContext ( CertificateInfo context )
    {
      CertificateInfo result = context;
      return result;
    }

    public override bool IsEnabled ( int level, CertificateInfo context )
    {
      bool result;
      // Example: with Level 3, levels -1, 1 and 3 are enabled and level 4 is not.
      bool aboveLimit = !( level == -1 || level <= this.Level );
      if ( aboveLimit )
      {
        result = false;

      }
      else
      {
        bool noSink = ( this.sink == null );
        if ( noSink )
        {
          result = false;
        }
        else
        {
          result = true;
        }
      }
      return result;
    }

    public override void Detach ( )
    {
      this.sink = null;
      base.Detach();
    }
  }
}
