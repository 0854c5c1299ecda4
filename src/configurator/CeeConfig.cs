/*
 * Holds user-scoped settings through the ApplicationSettingsBase indexer. Each property reads and
 * writes this[name] under its own name and casts the result to its type. One synchronized instance
 * is shared through Default, so the helper that applies poll responses and every caller see the
 * same in-memory values. Reload brings back what was last saved. When nothing is saved, the
 * numeric limits default to 0, Compress to 1, TimeStamp to DateTime.MinValue and ClientInfoList to
 * an empty list.
 */
using System;
using System.Configuration;

namespace com.hp.btb.cee.configurator
{
	/// <summary>
	/// The library's persisted settings. They are user-scoped, so Save writes them to the user's
	/// config file and Reload brings back what was saved.
	/// </summary>
	public sealed class CeeConfig : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized returns a thread-safe wrapper, so concurrent reads and writes through
		/// Default go through one lock.
		/// </summary>
		private static CeeConfig mDefaultInstance = (CeeConfig)Synchronized(new CeeConfig());

		public static CeeConfig Default
		{
			get
			{
				return mDefaultInstance;
			}
		}

		[UserScopedSetting]
		public string CeeState
		{
			get
			{
				return (string)this["CeeState"];
			}
			set
			{
				this["CeeState"] = value;
			}
		}

		[UserScopedSetting]
		public string HeartBitURL
		{
			get
			{
				return (string)this["HeartBitURL"];
			}
			set
			{
				this["HeartBitURL"] = value;
			}
		}

		[UserScopedSetting]
		public string ServiceURL
		{
			get
			{
				return (string)this["ServiceURL"];
			}
			set
			{
				this["ServiceURL"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public int MaxRepoSize
		{
			get
			{
				return (int)this["MaxRepoSize"];
			}
			set
			{
				this["MaxRepoSize"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public int MaxFileSize
		{
			get
			{
				return (int)this["MaxFileSize"];
			}
			set
			{
				this["MaxFileSize"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public int ExpiryDay
		{
			get
			{
				return (int)this["ExpiryDay"];
			}
			set
			{
				this["ExpiryDay"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public int MaxReqNum
		{
			get
			{
				return (int)this["MaxReqNum"];
			}
			set
			{
				this["MaxReqNum"] = value;
			}
		}

		/// <summary>
		/// The client program treats this value as the number of days until its next scheduled run,
		/// and the nextrunday poll parameter sets it.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public int ScheduleInterval
		{
			get
			{
				return (int)this["ScheduleInterval"];
			}
			set
			{
				this["ScheduleInterval"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("1")]
		public int Compress
		{
			get
			{
				return (int)this["Compress"];
			}
			set
			{
				this["Compress"] = value;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue("0001-01-01")]
		public DateTime TimeStamp
		{
			get
			{
				return (DateTime)this["TimeStamp"];
			}
			set
			{
				this["TimeStamp"] = value;
			}
		}

		/// <summary>
		/// Stored with XML serialization, so the default text is an empty serialized ClientInfo
		/// array and reads back as a list with no clients.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("<ArrayOfClientInfo />")]
		[SettingsSerializeAs(SettingsSerializeAs.Xml)]
		public ClientInfoList ClientInfoList
		{
			get
			{
				return (ClientInfoList)this["ClientInfoList"];
			}
			set
			{
				this["ClientInfoList"] = value;
			}
		}
	}
}
