using System;
using System.Collections.Generic;
using System.IO;
using IxroRa.Lanravia.PelraLor.Logging;


/// <summary>
/// Writes each message both to log.txt in the common application data folder and to the console.
/// </summary>
public class ConsoleLogger : ILogger
{
	public void Log(Type type, LoggingLevel level, string message, Exception exception, IDictionary<string, string> additionalInfo = null)
	{
		WriteLine(message);

		if (exception != null)
		{
			WriteLine(exception.Message);
		}
	}

	/// <summary>
	/// Nothing to release, because every write opens and closes the file on its own.
	/// </summary>
	public void Shutdown()
	{

	}

	private void WriteLine(string message)
	{
		// Logging failures, such as a locked file or a missing folder, are swallowed. The console
		// write comes first, so a failing file write does not lose the message there.
		try
		{
			Console.WriteLine(message);
			File.AppendAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "log.txt"), new[] { message });
		}
		catch
		{ }
	}
}
