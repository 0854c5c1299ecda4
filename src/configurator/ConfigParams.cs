/*
 * Holds the same CEE-wide settings as CeeConfigHelper, but in its own fields instead of the shared
 * CeeConfig. setValues takes two hashtables shaped like the parser's output: one with CEE params
 * keyed by lowercase name, and one mapping each client name to its param table. It checks the
 * required names, converts the numbers and builds the client list. The getters then expose the
 * values, and AllCeeParams turns them back into a table of strings with the same keys.
 */
using System;
using System.Collections;
using System.Text;

using DEBUG=System.Diagnostics.Debug;
using StringHelper=com.hp.btb.cee.util.StringUtil;
using LoggingUtil=com.hp.btb.cee.util.LoggingUtil;


namespace com.hp.btb.cee.configurator
{
	/**
	* This class represents configuration parameters passed in by the CEE web site.
	* The data is originally from an xml string and converted to a hashtable for
	* future use.
	*/

	[Serializable]
	public class ConfigParams
	{
		private const string STATE_CONFIG_PARAM_NAME = "state";
		private const string SCHEDULE_INTERVAL_CONFIG_PARAM_NAME = "nextrunday";
		private const string EXPIRY_PERIOD_CONFIG_PARAM_NAME = "expiryday";
		private const string MAX_FILE_SIZE_CONFIG_PARAM_NAME = "maxfilesize";
		private const string MAX_REPO_SIZE_CONFIG_PARAM_NAME = "maxreposize";
		private const string MAX_REQUEST_PARAM_NAME = "maxreqnum";
		private const string CONFIG_TIMESTAMP_PARAM_NAME = "ceement-config-timestamp";
		private const string HEARTBIT_URL_PARAM_NAME = "heartbeaturl";
		private const string SERVICE_URL_PARAM_NAME = "serviceurl";
		private const string COMPRESSION_FLAG_PARAM_NAME = "compress";

		private int mMaxFileSize;
		private int mMaxRepoSize;
		private int mMaxReqNum;
		/// <summary>
		/// Kept as the raw string; unlike UpdateCeeConfig, setValues never parses the timestamp
		/// into a DateTime.
		/// </summary>
		private string mTimeStamp;
		private int mExpiryDay;
		private int mScheduleInterval;
		private string mCeeState;
		private string mCeeHeartBitUrl;
		private string mCeeServiceUrl;
		/// <summary>
		/// Null until setValues runs, so ClientInfoList and ToString need setValues to be called
		/// first.
		/// </summary>
		private ArrayList mClientList;
		/// <summary>
		/// Stays 1 until setValues overwrites it with the parsed "compress" value.
		/// </summary>
		private int mCompress = 1;

		public ConfigParams()
		{
		}

		/// <summary>
		/// The string fields are assigned before any check, so a call that throws can still have
		/// replaced state, URLs and timestamp from the new table.
		/// </summary>
		public void setValues(Hashtable ceeParams, Hashtable clientParams)
		{
			string scheduleSearchDay, expirySearchDay, maxFileSize, maxRepoSize, maxReqNum, compFlag;

			mCeeState = (string)ceeParams[STATE_CONFIG_PARAM_NAME];
			mTimeStamp = (string)ceeParams[CONFIG_TIMESTAMP_PARAM_NAME];
			mCeeHeartBitUrl = (string)ceeParams[HEARTBIT_URL_PARAM_NAME];
			mCeeServiceUrl = (string)ceeParams[SERVICE_URL_PARAM_NAME];
			compFlag = (string)ceeParams[COMPRESSION_FLAG_PARAM_NAME];
			scheduleSearchDay = (string)ceeParams[SCHEDULE_INTERVAL_CONFIG_PARAM_NAME];
			expirySearchDay = (string)ceeParams[EXPIRY_PERIOD_CONFIG_PARAM_NAME];
			maxFileSize = (string)ceeParams[MAX_FILE_SIZE_CONFIG_PARAM_NAME];
			maxRepoSize = (string)ceeParams[MAX_REPO_SIZE_CONFIG_PARAM_NAME];
			maxReqNum = (string)ceeParams[MAX_REQUEST_PARAM_NAME];

			if((mCeeState == null)||
				(scheduleSearchDay == null)||
				(expirySearchDay == null)||
				(maxFileSize == null)||
				(maxRepoSize == null)||
				(maxReqNum == null)||
				(mTimeStamp == null)||
				(mCeeHeartBitUrl == null)||
				(mCeeServiceUrl == null)||
				(compFlag == null))
			{
				throw new InvalidParamsException("Missing required configuration parameter");
			}

			try
			{
				// Any integer text is accepted, including negatives; a value such as "abc" or
				// "99999999999" throws, and the exception is logged and rethrown as
				// InvalidParamsException.
				mMaxRepoSize = Convert.ToInt32(maxRepoSize);
				mMaxFileSize = Convert.ToInt32(maxFileSize);
				mExpiryDay = Convert.ToInt32(expirySearchDay);
				mMaxReqNum = Convert.ToInt32(maxReqNum);
				mScheduleInterval = Convert.ToInt32(scheduleSearchDay);
				mCompress = Convert.ToInt32(compFlag);
			}
			catch(Exception ex)
			{
				LoggingUtil.writeLineError("Invalid configuration parameter(s): " + ex.Message);
				throw new InvalidParamsException("Invalid configuration parameter(s)");
			}

			IEnumerator iterator = clientParams.Keys.GetEnumerator();
			string clientName = null;
			ClientInfo clientInfo = null;
			// A fresh list replaces the previous one before the loop, so even when this call
			// throws for lack of valid clients, the earlier clients are already gone.
			mClientList = new ArrayList();
			while(iterator.MoveNext())
			{
				clientName = (string)iterator.Current;
				try
				{
					clientInfo = new ClientInfo(clientName, (Hashtable)clientParams[clientName]);
					mClientList.Add(clientInfo);
				}
				catch(Exception)
				{
					LoggingUtil.writeLineError("Skipping a client, " + clientName + " due to invalid config params");
				}
			}

			if(mClientList.Count == 0)
				throw new InvalidParamsException("No valid client found");
		}

		/// <summary>
		/// Builds a new table on every get, with the same lowercase keys setValues reads, so the
		/// result can be fed back in; numbers are reformatted, for example "007" comes back as "7".
		/// </summary>
		public Hashtable AllCeeParams
		{
			get
			{
				Hashtable result = new Hashtable();
				result.Add(STATE_CONFIG_PARAM_NAME, mCeeState);
				result.Add(SCHEDULE_INTERVAL_CONFIG_PARAM_NAME, mScheduleInterval.ToString());
				result.Add(EXPIRY_PERIOD_CONFIG_PARAM_NAME, mExpiryDay.ToString());
				result.Add(MAX_FILE_SIZE_CONFIG_PARAM_NAME, MaxFileSize.ToString());
				result.Add(MAX_REPO_SIZE_CONFIG_PARAM_NAME, mMaxRepoSize.ToString());
				result.Add(MAX_REQUEST_PARAM_NAME, mMaxReqNum.ToString());
				result.Add(COMPRESSION_FLAG_PARAM_NAME, mCompress.ToString());
				result.Add(CONFIG_TIMESTAMP_PARAM_NAME, mTimeStamp);
				result.Add(HEARTBIT_URL_PARAM_NAME, mCeeHeartBitUrl);
				result.Add(SERVICE_URL_PARAM_NAME, mCeeServiceUrl);
				return result;
			}
		}

		public int MaxFileSize
		{
			get
			{
				return mMaxFileSize;
			}
		}

		public int MaxRepoSize
		{
			get
			{
				return mMaxRepoSize;
			}
		}

		public int MaxReqNum
		{
			get
			{
				return mMaxReqNum;
			}
		}

		public string TimeStamp
		{
			get
			{
				return mTimeStamp;
			}
		}

		public int ExpiryDay
		{
			get
			{
				return mExpiryDay;
			}
		}

		public int ScheduleInterval
		{
			get
			{
				return mScheduleInterval;
			}
		}

		public string CeeState
		{
			get
			{
				return mCeeState;
			}
		}

		public string ServiceURL
		{
			get
			{
				return mCeeServiceUrl;
			}
		}

		public string HeartBitURL
		{
			get
			{
				return mCeeHeartBitUrl;
			}
		}

		/// <summary>
		/// Returns an enumerator over the internal list, not the list itself.
		/// </summary>
		public IEnumerator ClientInfoList
		{
			get
			{
				return mClientList.GetEnumerator();
			}
		}

		public int Compress
		{
			get
			{
				return mCompress;
			}
		}

		/// <summary>
		/// Same layout as getCeeConfigString, except that the timestamp is printed as the raw
		/// string that was received.
		/// </summary>
		public override string ToString()
		{
			StringBuilder buff = new StringBuilder();
			buff.Append("compress=" + mCompress + "|");
			buff.Append("heartbeaturl=" + mCeeHeartBitUrl + "|");
			buff.Append("serviceurl=" + mCeeServiceUrl + "|");
			buff.Append("config timestamp=" + mTimeStamp + "|");
			buff.Append("MaxRepoSize=" + mMaxRepoSize + "|");
			buff.Append("MaxFileSize=" + mMaxFileSize + "|");
			buff.Append("expiry day=" + mExpiryDay + "|");
			buff.Append("schedule interval=" + mScheduleInterval + "|");
			buff.Append("MaxReq=" + mMaxReqNum + "|");
			buff.Append("state=" + mCeeState + "|");
			foreach(ClientInfo clientInfo in mClientList)
				buff.Append(clientInfo.ToString());
			return buff.ToString();
		}
	}
}
