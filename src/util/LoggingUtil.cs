using System;

namespace com.hp.btb.cee.util
{
	public class LoggingUtil
	{
		/// <summary>
		/// Writes the line to standard error.
		/// </summary>
		public static void writeLineError(string message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
