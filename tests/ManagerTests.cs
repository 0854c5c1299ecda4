/*
 * Tests FileReader.getStream on files written into a fresh folder under the temp path, which
 * Dispose deletes with its contents. The reader checks the extension, the last write time and the
 * size, and optionally checks the file name against the CRC-32 of the content. It returns a status
 * for every file and a readable stream only for an accepted one.
 */
using System;
using System.IO;

using com.hp.btb.cee.manager;

namespace com.hp.btb.cee.tests
{
	public class ManagerTests : IDisposable
	{
		private readonly DirectoryInfo mDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

		public void Dispose()
		{
			mDir.Delete(true);
		}

		private FileInfo write(string name, string content)
		{
			string path = Path.Combine(mDir.FullName, name);
			File.WriteAllText(path, content);
			return new FileInfo(path);
		}

		private static string read(BufferedStream stream)
		{
			// Disposing the reader also closes the stream that getStream handed over.
			using(StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		[Fact]
		public void GetStreamChecksExtensionAgeAndSize()
		{
			// The extension given is "TXT", yet "a.txt" passes, so the match ignores case; the
			// size limit of 1 rejects 1025 characters and passes 9.
			FileReader reader = new FileReader("TXT", DateTime.Now.AddDays(-1), 1, false);
			BufferedStream stream;

			Assert.Equal(FileReader.FileStatus.INVALID_EXT, reader.getStream(write("a.log", "123456789"), out stream));
			// A name made only of the extension, with no dot, is not accepted.
			Assert.Equal(FileReader.FileStatus.INVALID_EXT, reader.getStream(write("txt", "123456789"), out stream));
			FileInfo old = write("old.txt", "123456789");
			old.LastWriteTime = DateTime.Now.AddDays(-2);
			Assert.Equal(FileReader.FileStatus.EXPIRED, reader.getStream(old, out stream));
			Assert.Equal(FileReader.FileStatus.OVERLIMIT, reader.getStream(write("big.txt", new string('x', 1025)), out stream));
			Assert.Null(stream);

			Assert.Equal(FileReader.FileStatus.OK, reader.getStream(write("a.txt", "123456789"), out stream));
			Assert.Equal("123456789", read(stream));
		}

		[Fact]
		public void GetStreamChecksNameAgainstCrc32()
		{
			FileReader reader = new FileReader("txt", DateTime.Now.AddDays(-1), 1, true);
			BufferedStream stream;

			Assert.Equal(FileReader.FileStatus.INVALID_NAME, reader.getStream(write("a.txt", "123456789"), out stream));
			// 3421780262 is 0xCBF43926 in decimal, the CRC-32 that UtilTests expect for
			// "123456789", so this name matches its content while "a" does not.
			Assert.Equal(FileReader.FileStatus.OK, reader.getStream(write("3421780262.txt", "123456789"), out stream));
			Assert.Equal("123456789", read(stream));
		}
	}
}
