/*
 * Loads the poll response named by the first argument and passes its root element to
 * CeeConfigHelper.UpdateCeeConfig. It then prints the resulting CeeConfig.Default settings and
 * runs every file in the repository of each client whose state is on through a FileReader built
 * from those settings. Last, it replaces its own scheduler job with one due ScheduleInterval days
 * ahead, using the same arguments. It returns 2 on missing arguments, 1 if loading or updating
 * fails, and 0 otherwise.
 */
using System;
using System.IO;
using System.Xml;

using com.hp.btb.cee.configurator;
using com.hp.btb.cee.lanucher;
using com.hp.btb.cee.manager;

namespace com.hp.btb.cee.examples
{
	/// <summary>
	/// A client of the library: applies a poll response, checks the files of each client that is
	/// on, and schedules its own next run. Arguments: the poll response file and the valid
	/// extension.
	/// </summary>
	public class CeeClient
	{
		private const string JOB_NAME = "CeeClient";

		public static int Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.WriteLine("usage: CeeClient <poll response file> <valid extension>");
				return 2;
			}
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(args[0]);
				CeeConfigHelper.UpdateCeeConfig(doc.DocumentElement);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return 1;
			}

			CeeConfig config = CeeConfig.Default;
			Console.WriteLine("state=" + config.CeeState + " timestamp=" + config.TimeStamp.ToShortDateString()
				+ " heartbeaturl=" + config.HeartBitURL + " serviceurl=" + config.ServiceURL
				+ " maxreposize=" + config.MaxRepoSize + " maxfilesize=" + config.MaxFileSize
				+ " expiryday=" + config.ExpiryDay + " maxreqnum=" + config.MaxReqNum
				+ " nextrunday=" + config.ScheduleInterval + " compress=" + config.Compress);
			foreach(ClientInfo clientInfo in config.ClientInfoList)
				Console.WriteLine(clientInfo);

			// The cutoff is now minus ExpiryDay days, so with ExpiryDay 30 a file last written 31
			// days ago comes back EXPIRED; the final true turns on the name check against the
			// file's CRC-32.
			FileReader reader = new FileReader(args[1], DateTime.Now.AddDays(-config.ExpiryDay),
				config.MaxFileSize, true);
			foreach(ClientInfo clientInfo in config.ClientInfoList)
			{
				if(!clientInfo.State.Equals(ClientInfo.CLIENT_ON_STATE))
					continue;
				foreach(FileInfo fi in new DirectoryInfo(clientInfo.RepositoryPath).GetFiles())
				{
					BufferedStream stream;
					// getStream always reports a status, but it hands back an open stream only for
					// an accepted file, so the stream is closed here.
					Console.WriteLine(fi.Name + ": " + reader.getStream(fi, out stream));
					if(stream != null)
						stream.Close();
				}
			}

			LaunchManager launchManager = new LaunchManager();
			// Cancelling first means the launch below replaces any job already held under this
			// name.
			launchManager.cancelOnScheduler(JOB_NAME);
			launchManager.launchOnScheduler(JOB_NAME, DateTime.Now.AddDays(config.ScheduleInterval),
				string.Join(" ", args));
			Console.WriteLine("scheduled=" + launchManager.hasOnScheduler(JOB_NAME));
			return 0;
		}
	}
}
