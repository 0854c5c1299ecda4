/*
 * Checks that CRC32Util gives the same value for a string, its bytes and a buffered stream over
 * those bytes. It also checks that CeeOptInUtil.isUserOptedIn follows the Track line of whichever
 * of two ini files in a fixed temp folder was written more recently.
 */
using System;
using System.IO;
using System.Text;

using com.hp.btb.cee.util;

namespace com.hp.btb.cee.tests
{
	public class UtilTests
	{
		[Fact]
		public void Crc32GivesTheCheckValue()
		{
			CRC32Util crcUtil = new CRC32Util();
			byte[] bytes = Encoding.ASCII.GetBytes("123456789");

			Assert.Equal(0xCBF43926L, crcUtil.getCRC32("123456789"));
			Assert.Equal(0xCBF43926L, crcUtil.getCRC32(bytes));
			Assert.Equal(0xCBF43926L, crcUtil.getCRC32(new BufferedStream(new MemoryStream(bytes))));
		}

		private static void writeOptIn(string path, string content, int ageMinutes)
		{
			File.WriteAllText(path, content);
			// Setting the write time back by ageMinutes decides which file counts as newer.
			File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-ageMinutes));
		}

		[Fact]
		public void OptInFollowsTheNewerFile()
		{
			// With only the user file present the result is false, even though that file says
			// Track=1.
			File.Delete("c:\\temp\\system.ini");
			writeOptIn("c:\\temp\\user.ini", "[CEE]\nTrack=1\n", 1);
			Assert.False(CeeOptInUtil.isUserOptedIn());

			writeOptIn("c:\\temp\\system.ini", "Track=0\n", 2);
			Assert.True(CeeOptInUtil.isUserOptedIn());
			writeOptIn("c:\\temp\\system.ini", "Track=0\n", 0);
			Assert.False(CeeOptInUtil.isUserOptedIn());
			writeOptIn("c:\\temp\\system.ini", "Track=1\n", 0);
			writeOptIn("c:\\temp\\user.ini", "Track=0\n", 2);
			Assert.True(CeeOptInUtil.isUserOptedIn());
			// A non-numeric Track value in the newer file does not count as opted in.
			writeOptIn("c:\\temp\\system.ini", "Track=yes\n", 0);
			Assert.False(CeeOptInUtil.isUserOptedIn());
		}
	}
}
