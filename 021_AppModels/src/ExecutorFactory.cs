/*
 * Supplies a new UZU each time the base MI asks for an Sq executor.
 */
using MelmeTro;

namespace App.Models
{
	internal sealed class ExecutorFactory : MI
	{
		
		public override Sq CreateExecutor()
		{
			var executor = new UZU();
			return executor;
		}
		
		public ExecutorFactory()
		{
		}
	}
}
