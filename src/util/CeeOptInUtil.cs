/*
 * Decides opt-in from two ini files at fixed paths. It returns false unless both files exist, then
 * reads each file's Track flag. The flag from the file written more recently wins, and a tie in
 * write times goes to the user file.
 */
using System;
using System.IO;

using LoggingUtil=com.hp.btb.cee.util.LoggingUtil;
namespace com.hp.btb.cee.util
{
	internal class CeeOptInUtil
	{
		private static string m_userOptInPath = "c:\\temp\\user.ini";
		private static string m_sysOptInPath = "c:\\temp\\system.ini";

		public static bool isUserOptedIn()
		{
			FileInfo sysOptInFileInfo = new FileInfo(m_sysOptInPath);
			FileInfo userOptInFileInfo =
				new FileInfo(m_userOptInPath);

			if((!sysOptInFileInfo.Exists)||
				(!userOptInFileInfo.Exists))
					return false;

			bool sysOptInFlag = getOptInFlag(sysOptInFileInfo);
			bool userOptInFlag = getOptInFlag(userOptInFileInfo);

			bool flag = false;
			//system opt in file is the latest
			if(sysOptInFileInfo.LastWriteTime > userOptInFileInfo.LastWriteTime)
			{
				flag = sysOptInFlag;
			}
			else//user opt in file is the latest;
			{
				flag = userOptInFlag;
			}

			return flag;
		}

		private static bool getOptInFlag(FileInfo optInFileInfo)
		{
			bool flag = false;
			if(optInFileInfo.Exists)
			{
				using(StreamReader sReader = optInFileInfo.OpenText())
				{
					String input = null;
					// Stops at the first line starting with "Track=", which is case-sensitive and
					// allows no leading spaces; with no such line, input ends up null and the flag
					// stays false.
					while((input = sReader.ReadLine()) != null && !(input.StartsWith("Track=")))
					{}
					if(input != null)
					{
						String loc = input.Substring("Track=".Length);
						if(loc != null)
						{
							try
							{
								// Any nonzero integer means opted in; an empty or non-numeric
								// value after "Track=" throws and gives false.
								int value = Convert.ToInt32(loc);
								if(value == 0)
									flag = false;
								else
									flag = true;
							}
							catch(Exception)
							{
								flag = false;
							}
						}
					}
				}
			}
			return flag;
		}

	}
}
