using System;
using System.IO;

using LoggingUtil=com.hp.btb.cee.util.LoggingUtil;
using CRC32Util=com.hp.btb.cee.util.CRC32Util;

namespace com.hp.btb.cee.manager
{
	public class FileReader
	{
		private CRC32Util mCrcUtil = null;
		private DateTime mExpiryDate;
		private string mValidExtension = null;
		private long mMaxFileSize = 0;
		private bool mCheckNameFlag = false;

		public enum FileStatus : byte
		{
			OK = 0,
			EXPIRED = 1,
			OVERLIMIT = 2,
			INVALID_EXT = 3,
			INVALID_NAME = 4,
		};
		
		/// <summary>
		/// Screens a file and, if it passes, opens a buffered read stream for the caller.
		/// </summary>
		public FileReader(string validExt, DateTime expiryDate,
			long maxFileSizeKB, bool checkName)
		{
			// Stored lowercased and without a dot, because getStream compares it with the file
			// extension after lowercasing it and stripping the leading dot.
			mValidExtension = validExt.ToLower();
			mExpiryDate= expiryDate;
			// Convert maxFileSize from KB to Bytes
			mMaxFileSize = maxFileSizeKB*1024;
			mCheckNameFlag = checkName;
			mCrcUtil = new CRC32Util();
		}

		public string ValidExt
		{
			get
			{
				return mValidExtension;
			}
		}

		public DateTime FileExpiryDate
		{
			get
			{
				return mExpiryDate;
			}
		}
		public long MaxFileSize
		{
			get
			{
				return mMaxFileSize;
			}
		}

		public bool CheckName
		{
			get
			{
				return mCheckNameFlag;
			}
		}

		/// <summary>
		/// The cheap metadata checks run before the file is opened. On OK the caller owns bStream
		/// and must close it; on INVALID_NAME the streams are closed, but bStream still refers to
		/// the closed stream.
		/// </summary>
		public FileStatus getStream(FileInfo fi, out BufferedStream bStream)
		{
			bStream = null;

			if(fi.Extension.Length == 0 || !mValidExtension.Equals(fi.Extension.ToLower().Substring(1)))
				return FileStatus.INVALID_EXT;
			// A file last written before the expiry date is EXPIRED.
			if(mExpiryDate > fi.LastWriteTime)
				return FileStatus.EXPIRED;
			if(mMaxFileSize < fi.Length)
				return FileStatus.OVERLIMIT;

			FileStatus ret = FileStatus.OK;

			/**
			 * Unsupport Format File have been filtered
			 * Creat new StreamReader instance
			 */

			FileStream fStream = null;
			fStream = fi.Open(FileMode.Open, FileAccess.Read);
			bStream = new BufferedStream(fStream);

			if(mCheckNameFlag)
			{
				/**
				 * Check file name
				 */
				long crc32 = 0;
				try
				{
					// Hashing reads the stream to its end, so it is rewound to let the caller read
					// from the beginning.
					crc32 = mCrcUtil.getCRC32(bStream);
					bStream.Seek(0, SeekOrigin.Begin);
				}
				catch(Exception ex)
				{
					if(bStream != null)
						bStream.Close();
					if(fStream != null)
						fStream.Close();
					// Log error here
					LoggingUtil.writeLineError("Error reading a file, "+fi.Name);
					throw ex;
				}
				// The CRC is written in decimal, so with extension "txt" a file whose CRC is
				// 123456 must be named "123456.txt"; the name is lowercased first.
				if(!fi.Name.ToLower().Equals(Convert.ToString(crc32) + "." + mValidExtension))
				{
					if(bStream != null)
						bStream.Close();
					if(fStream != null)
						fStream.Close();
					// File Name should not accept
					ret = FileStatus.INVALID_NAME;
				}
			}
			return ret;
		}
	}
}
