/*
 * Turns a configuration XML node into the shared CEE settings. Two parsers first flatten the node
 * into case-folded hashtables: one for the CEE-wide name/value params and one mapping each client
 * name to its own param table. UpdateCeeConfig then checks that every required name is present and
 * converts the numbers and the timestamp. It builds the client list, writes everything into
 * CeeConfig.Default and saves it. If any step after the parse fails, the finally block reloads the
 * saved config, so the shared instance does not keep a half-applied update.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

using DEBUG=System.Diagnostics.Debug;
using StringHelper=com.hp.btb.cee.util.StringUtil;
using LoggingUtil=com.hp.btb.cee.util.LoggingUtil;

namespace com.hp.btb.cee.configurator
{
	public class CeeConfigHelper {
		/**
		* Each mandatory list of config param can be added using name and value att pair
		* besides the required list below. This method collect all pairs
		* and then extract the value base on the required name we have.
		* Reason: There is no name for each configuration param; and the position
		* is not guaranteed.
		*/
		#region required name att for each config param
		private const string STATE_CONFIG_PARAM_NAME = "state";
		/// <summary>
		/// Every key here is lowercase because getCeeConfigParams lowercases each name before
		/// storing it; a mixed-case constant would never be found.
		/// </summary>
		private const string SCHEDULE_INTERVAL_CONFIG_PARAM_NAME = "nextrunday";
		private const string EXPIRY_PERIOD_CONFIG_PARAM_NAME = "expiryday";
		private const string MAX_FILE_SIZE_CONFIG_PARAM_NAME = "maxfilesize";
		private const string MAX_REPO_SIZE_CONFIG_PARAM_NAME = "maxreposize";
		private const string MAX_REQUEST_PARAM_NAME = "maxreqnum";
		/// <summary>
		/// Equals the lowercased timestamp attribute key that getCeeConfigParams stores, so the
		/// timestamp is looked up like any other param; a ceement-param with this same name would
		/// collide with it and make Hashtable.Add throw.
		/// </summary>
		private const string CONFIG_TIMESTAMP_PARAM_NAME = "ceement-config-timestamp";
		private const string HEARTBIT_URL_PARAM_NAME = "heartbeaturl";
		private const string SERVICE_URL_PARAM_NAME = "serviceurl";
		private const string COMPRESSION_FLAG_PARAM_NAME = "compress";
		#endregion

		/**
		* CEE config element XML struc
		*/

		#region CEE config xml element name and attribute
		private const string CEEMENT_CONFIG_ELEMENT = "ceement-config";
		private const string CEEMENT_CONFIG_TIMESTAMP_ATT = "ceement-config-timestamp";
		private const string CEEMENT_PARAM_ELEMENT = "ceement-param";
		private const string CEEMENT_PARAM_NAME_ATT = "name";
		private const string CEEMENT_PARAM_VALUE_ATT = "value";
		private const string CLIENT_ELEMENT = "client";
		private const string CLIENT_NAME_ATT = "name";
		private const string CLIENT_PARAM_ELEMENT = "client-param";
		private const string CLIENT_PARAM_NAME_ATT = "name";
		private const string CLIENT_PARAM_VALUE_ATT = "value";
		#endregion

		/**
		* This method update a configuration data for cee
		* and all client list from a Poll response from configuration servlet
		*/

		public static void UpdateCeeConfig(XmlNode configXmlNode)
		{
			// Both parsers throw a plain Exception on structural problems, and that happens before
			// CeeConfig.Default is touched, so no reload is needed for those failures.
			Hashtable ceeConfigParams = getCeeConfigParams(configXmlNode);
			Hashtable clientsParams = getClientsParams(configXmlNode);

			string scheduleSearchDay, expirySearchDay, maxFileSize, maxRepoSize, maxReqNum;
			string state, hearBitUrl, serviceUrl, timestamp, compFlag;

			// The Hashtable indexer returns null for an absent key, which is what the null checks
			// below detect; empty values cannot get this far because the parser rejects them.
			state = (string)ceeConfigParams[STATE_CONFIG_PARAM_NAME];
			hearBitUrl = (string)ceeConfigParams[HEARTBIT_URL_PARAM_NAME];
			serviceUrl = (string)ceeConfigParams[SERVICE_URL_PARAM_NAME];
			timestamp = (string)ceeConfigParams[CONFIG_TIMESTAMP_PARAM_NAME];
			compFlag = (string)ceeConfigParams[COMPRESSION_FLAG_PARAM_NAME];
			scheduleSearchDay = (string)ceeConfigParams[SCHEDULE_INTERVAL_CONFIG_PARAM_NAME];
			expirySearchDay = (string)ceeConfigParams[EXPIRY_PERIOD_CONFIG_PARAM_NAME];
			maxFileSize = (string)ceeConfigParams[MAX_FILE_SIZE_CONFIG_PARAM_NAME];
			maxRepoSize = (string)ceeConfigParams[MAX_REPO_SIZE_CONFIG_PARAM_NAME];
			maxReqNum = (string)ceeConfigParams[MAX_REQUEST_PARAM_NAME];

			if((state == null)||
				(scheduleSearchDay == null)||
				(expirySearchDay == null)||
				(maxFileSize == null)||
				(maxRepoSize == null)||
				(maxReqNum == null)||
				(timestamp == null)||
				(hearBitUrl == null)||
				(serviceUrl == null)||
				(compFlag == null))
			{
				throw new InvalidParamsException("Missing required configuration parameter");
			}

			// Update CEE config and all client list
			CeeConfig config = CeeConfig.Default;
			// Becomes true only after Save returns; any exception before that leaves it false, so
			// the finally block reloads and discards the assignments already made to the shared
			// Default instance.
			bool saveConfig = false;
			try
			{
				config.CeeState = state;
				config.HeartBitURL = hearBitUrl;
				config.ServiceURL = serviceUrl;
				try
				{
					// Convert.ToInt32 and DateTime.Parse throw on bad text, for example "10.5"
					// gives FormatException and "3000000000" gives OverflowException; both are
					// logged and rethrown as InvalidParamsException, and the finally block then
					// reloads.
					config.MaxRepoSize = Convert.ToInt32(maxRepoSize);
					config.MaxFileSize = Convert.ToInt32(maxFileSize);
					config.ExpiryDay = Convert.ToInt32(expirySearchDay);
					config.MaxReqNum = Convert.ToInt32(maxReqNum);
					config.ScheduleInterval = Convert.ToInt32(scheduleSearchDay);
					config.Compress = Convert.ToInt32(compFlag);
					config.TimeStamp = DateTime.Parse(timestamp);
				}
				catch(Exception ex)
				{
					LoggingUtil.writeLineError("Invalid configuration parameter(s): " + ex.Message);
					throw new InvalidParamsException("Invalid configuration parameter(s)");
				}

				// Hashtable key order is unspecified, so the resulting client list need not follow
				// the order of the client elements in the XML.
				IEnumerator iterator = clientsParams.Keys.GetEnumerator();
				string clientName = null;
				ClientInfo clientInfo = null;
				ClientInfoList clientList = new ClientInfoList();
				while(iterator.MoveNext())
				{
					clientName = (string)iterator.Current;
					try
					{
						// The ClientInfo constructor throws when "repository" or "state" is
						// missing or state is empty; such a client is only logged and skipped,
						// unlike structural XML errors, which abort the whole parse.
						clientInfo = new ClientInfo(clientName, (Hashtable)clientsParams[clientName]);
						clientList.Add(clientInfo);
					}
					catch(Exception)
					{
						LoggingUtil.writeLineError("Skipping a client, " + clientName + " due to invalid config params");
					}
				}

				// At least one usable client is required; otherwise the whole update is rejected
				// and the reload in finally restores the saved settings.
				if(clientList.Count == 0)
					throw new InvalidParamsException("No valid client found");
				config.ClientInfoList = clientList;

				// Save is the commit point: only after it succeeds is the in-memory update kept.
				config.Save();
				saveConfig = true;
			}
			finally
			{
				if(!saveConfig)
					config.Reload();
			}
		}
		/**
		 * Helper method to convert configuration properties to a string
		 * for logging purpose
		 */
		/// <param name="ceeConfig">CEE Configuration</param>
		/// <returns>String format of CEE Configuration</returns>

		internal static string getCeeConfigString(CeeConfig ceeConfig) 
		{
			// Builds "key=value|" pairs followed by each client's ToString; the timestamp goes
			// through ToShortDateString, so its time of day is not shown.
			StringBuilder buff = new StringBuilder();
			buff.Append("compress=" + ceeConfig.Compress + "|");
			buff.Append("heartbeaturl=" + ceeConfig.HeartBitURL + "|");
			buff.Append("serviceurl=" + ceeConfig.ServiceURL + "|");
			buff.Append("config timestamp=" + ceeConfig.TimeStamp.ToShortDateString() + "|");
			buff.Append("MaxRepoSize=" + ceeConfig.MaxRepoSize + "|");
			buff.Append("MaxFileSize=" + ceeConfig.MaxFileSize + "|");
			buff.Append("expiry day=" + ceeConfig.ExpiryDay + "|");
			buff.Append("schedule interval=" + ceeConfig.ScheduleInterval + "|");
			buff.Append("MaxReq=" + ceeConfig.MaxReqNum + "|");
			
			buff.Append("state=" + ceeConfig.CeeState + "|");
			foreach (ClientInfo clientInfo in ceeConfig.ClientInfoList)
				buff.Append(clientInfo.ToString());
			return buff.ToString();
		}

		/**
		* Helper method to convert the config element data to a hashtable
		* This method extracts all ceement config param att pairs
		* such as "the name=..., value=..."
		*/

		private static Hashtable getCeeConfigParams(XmlNode configNode)
		{
			Hashtable result = new Hashtable();
			// The comparison is exact and case-sensitive, so an element named "Ceement-Config" is
			// rejected.
			if(!configNode.Name.Equals(CEEMENT_CONFIG_ELEMENT))
				throw new Exception("Invalid configuration xml node");

			// get timestamp att
			string ceeConfigTimestampValue =
				((XmlElement)configNode).GetAttribute(CEEMENT_CONFIG_TIMESTAMP_ATT);
			// GetAttribute returns an empty string, not null, when the attribute is absent, hence
			// the Length test.
			if(ceeConfigTimestampValue.Length == 0)
				throw new Exception("Invalid configuration xml node: missing att, "+CEEMENT_CONFIG_TIMESTAMP_ATT);
			result.Add(CEEMENT_CONFIG_TIMESTAMP_ATT.ToLower(), ceeConfigTimestampValue);

			// get config param
			XmlNodeList ceeParamNodes = ((XmlElement)configNode).GetElementsByTagName(CEEMENT_PARAM_ELEMENT);
			if(ceeParamNodes.Count == 0)
				throw new Exception("Invalid configuration xml node: missing element, "+ CEEMENT_PARAM_ELEMENT);

			string nameValue = null;
			string valueValue = null;

			foreach(XmlNode ceeParamNode in ceeParamNodes)
			{
				nameValue = ((XmlElement)ceeParamNode).GetAttribute(CEEMENT_PARAM_NAME_ATT);
				valueValue = ((XmlElement)ceeParamNode).GetAttribute(CEEMENT_PARAM_VALUE_ATT);
				// A single param lacking its name or value fails the whole parse instead of being
				// skipped.
				if((nameValue.Length > 0)&&(valueValue.Length > 0))
				{
					// Names are lowercased, so "State" and "state" map to the same key, and
					// Hashtable.Add throws ArgumentException on such a duplicate.
					result.Add(nameValue.ToLower(), valueValue);
				}
				else
					throw new Exception("Invalid configuration xml: missing name/value att");
			}

			return result;
		}

		/**
		* Helper method, extracts all clients' config param att pairs
		* such as "the name=..., value=..."
		*/

		private static Hashtable getClientsParams(XmlNode configXmlNode)
		{
			// Like the param search, this finds client elements at any depth below the config
			// node.
			XmlNodeList clientNodes = ((XmlElement)configXmlNode).GetElementsByTagName(CLIENT_ELEMENT);
			if(clientNodes.Count == 0)
				throw new Exception("Invalid configuration xml: missing client element");

			Hashtable result = new Hashtable();
			string clientName, paramName, paramValue;
			Hashtable clientConfigParams = null;
			XmlNodeList paramNodes = null;

			clientName = paramName = paramValue = null;

			foreach(XmlNode clientNode in clientNodes)
			{
				clientName = ((XmlElement)clientNode).GetAttribute(CLIENT_NAME_ATT);
				// An unnamed client aborts the whole parse, while a named client with bad params
				// is only skipped later by UpdateCeeConfig.
				if(clientName.Length == 0)
					throw new Exception("Invalid configuration xml: client name not found");
				clientConfigParams = new Hashtable();
				// The search is rooted at this client element, so each table receives only the
				// client-param elements inside its own client.
				paramNodes = ((XmlElement)clientNode).GetElementsByTagName(CLIENT_PARAM_ELEMENT);
				if(paramNodes.Count == 0)
					throw new Exception("Invalid configuration xml: missing client param");
				foreach(XmlNode paramNode in paramNodes)
				{
					paramName = ((XmlElement)paramNode).GetAttribute(CLIENT_PARAM_NAME_ATT);
					paramValue = ((XmlElement)paramNode).GetAttribute(CLIENT_PARAM_VALUE_ATT);
					if((paramName.Length > 0)&&(paramValue.Length > 0))
					{
						clientConfigParams.Add(paramName.ToLower(), paramValue);
					}
					else
						throw new Exception("Invalid configuration xml: missing client name/value att");
				}
				// Client names are lowercased as keys, so two clients whose names differ only in
				// case make Add throw.
				result.Add(clientName.ToLower(), clientConfigParams);
			}
			return result;
		}
	}
}
