/*
 * Tests CeeConfigHelper.UpdateCeeConfig on whole poll responses and ConfigParams.setValues on
 * hashtables of parameters. The tests share the persisted CeeConfig.Default, so each update test
 * first applies RESPONSE to reach a known saved state. The results show that client names come
 * back lowercased, that a client without a state parameter is dropped, and that a rejected
 * response leaves both the in-memory and the saved settings unchanged.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;

using com.hp.btb.cee.configurator;

namespace com.hp.btb.cee.tests
{
	public class ConfiguratorTests
	{
		/// <summary>
		/// Nine parameters plus the timestamp attribute; Broken has no state parameter and is
		/// expected to vanish, while Beta is kept although it is off.
		/// </summary>
		private const string RESPONSE =
			"<ceement-config ceement-config-timestamp='2026-12-01'>" +
			"<ceement-param name='state' value='on'/>" +
			"<ceement-param name='nextrunday' value='7'/>" +
			"<ceement-param name='expiryday' value='30'/>" +
			"<ceement-param name='maxfilesize' value='512'/>" +
			"<ceement-param name='maxreposize' value='1024'/>" +
			"<ceement-param name='maxreqnum' value='5'/>" +
			"<ceement-param name='heartbeaturl' value='http://localhost/beat'/>" +
			"<ceement-param name='serviceurl' value='http://localhost/service'/>" +
			"<ceement-param name='compress' value='0'/>" +
			"<client name='Alpha'><client-param name='state' value='on'/><client-param name='repository' value='/data/a'/></client>" +
			"<client name='Beta'><client-param name='state' value='off'/><client-param name='repository' value='/data/b'/></client>" +
			"<client name='Broken'><client-param name='repository' value='/data/c'/></client>" +
			"</ceement-config>";

		private static void update(string response)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(response);
			CeeConfigHelper.UpdateCeeConfig(doc.DocumentElement);
		}

		[Fact]
		public void UpdateCeeConfigSavesValuesAndValidClients()
		{
			update(RESPONSE);
			CeeConfig config = CeeConfig.Default;
			// Reloading makes the checks below test what was saved, not only what is held in
			// memory.
			config.Reload();

			Assert.Equal("on", config.CeeState);
			Assert.Equal(7, config.ScheduleInterval);
			Assert.Equal(30, config.ExpiryDay);
			Assert.Equal(512, config.MaxFileSize);
			Assert.Equal(1024, config.MaxRepoSize);
			Assert.Equal(5, config.MaxReqNum);
			Assert.Equal(0, config.Compress);
			Assert.Equal("http://localhost/service", config.ServiceURL);
			Assert.Equal(new DateTime(2026, 12, 1), config.TimeStamp);
			// IDs come back lowercased ("Alpha" becomes "alpha"), and sorting keeps the check
			// independent of list order.
			Assert.Equal(new[] { "alpha:on", "beta:off" }, config.ClientInfoList.Select(c => c.ID + ":" + c.State).OrderBy(s => s));
			// The text is a run of key=value pairs, each followed by a bar, including one group of
			// id, state and path per client.
			string text = CeeConfigHelper.getCeeConfigString(config);
			Assert.Contains("heartbeaturl=http://localhost/beat|", text);
			Assert.Contains("id=alpha|state=on|path=/data/a|", text);
			Assert.DoesNotContain("broken", text);
		}

		[Fact]
		public void UpdateCeeConfigRejectsBadResponsesAndKeepsSavedSettings()
		{
			update(RESPONSE);
			// Only the top-level state is followed directly by another ceement-param, so only it
			// turns off, and maxreposize becomes 2048; either change would show if a rejected
			// update were partly written.
			string changed = RESPONSE.Replace("name='state' value='on'/><ceement", "name='state' value='off'/><ceement")
				.Replace("'1024'", "'2048'");

			Assert.Throws<InvalidParamsException>(() => update(changed.Replace("<ceement-param name='compress' value='0'/>", "")));
			Assert.Throws<InvalidParamsException>(() => update(changed.Replace("'512'", "'big'")));
			// Renaming the state parameter takes the state away from Alpha and Beta, and Broken
			// already lacks one, so no valid client is left.
			Assert.Throws<InvalidParamsException>(() => update(changed.Replace("client-param name='state'", "client-param name='status'")));
			// A wrong root element and a missing timestamp attribute are only required to throw,
			// not to throw InvalidParamsException.
			Assert.ThrowsAny<Exception>(() => update(changed.Replace("<ceement-config ", "<config ").Replace("</ceement-config>", "</config>")));
			Assert.ThrowsAny<Exception>(() => update(changed.Replace(" ceement-config-timestamp='2026-12-01'", "")));

			CeeConfig config = CeeConfig.Default;
			// The values from the first update remain: state on, repository size 1024, and the two
			// clients alpha and beta, both before and after Reload.
			Assert.Equal("on", config.CeeState);
			Assert.Equal(1024, config.MaxRepoSize);
			Assert.Equal(2, config.ClientInfoList.Count);
			config.Reload();
			Assert.Equal(1024, config.MaxRepoSize);
		}

		/// <summary>
		/// The timestamp attribute name sits among the ordinary parameters, because setValues reads
		/// it from the same table.
		/// </summary>
		private static Hashtable ceeParams()
		{
			return new Hashtable { { "state", "on" }, { "nextrunday", "7" }, { "expiryday", "30" },
				{ "maxfilesize", "512" }, { "maxreposize", "1024" }, { "maxreqnum", "5" }, { "compress", "0" },
				{ "ceement-config-timestamp", "2026-12-01" }, { "heartbeaturl", "http://localhost/beat" },
				{ "serviceurl", "http://localhost/service" } };
		}

		private static Hashtable clientParams()
		{
			return new Hashtable {
				{ "alpha", new Hashtable { { "state", "on" }, { "repository", "/data/a" } } },
				{ "broken", new Hashtable { { "repository", "/data/c" } } } };
		}

		[Fact]
		public void ConfigParamsSetValues()
		{
			ConfigParams configParams = new ConfigParams();
			configParams.setValues(ceeParams(), clientParams());

			Assert.Equal(512, configParams.MaxFileSize);
			Assert.Equal(1024, configParams.MaxRepoSize);
			Assert.Equal(7, configParams.ScheduleInterval);
			Assert.Equal(0, configParams.Compress);
			// ConfigParams keeps the timestamp as the raw string, unlike CeeConfig, which holds a
			// DateTime.
			Assert.Equal("2026-12-01", configParams.TimeStamp);
			Hashtable all = configParams.AllCeeParams;
			foreach(DictionaryEntry entry in ceeParams())
				Assert.Equal(entry.Value, all[entry.Key]);
			// ConfigParams exposes its clients as an enumerator, and only alpha is in it because
			// broken has no state.
			IEnumerator clients = configParams.ClientInfoList;
			Assert.True(clients.MoveNext());
			Assert.Equal("alpha", ((ClientInfo)clients.Current).ID);
			Assert.False(clients.MoveNext());
		}

		[Fact]
		public void ConfigParamsSetValuesRejectsBadParams()
		{
			Hashtable missing = ceeParams();
			missing.Remove("serviceurl");
			Hashtable nonNumeric = ceeParams();
			nonNumeric["maxreqnum"] = "five";
			Hashtable noValidClient = clientParams();
			noValidClient.Remove("alpha");

			Assert.Throws<InvalidParamsException>(() => new ConfigParams().setValues(missing, clientParams()));
			Assert.Throws<InvalidParamsException>(() => new ConfigParams().setValues(nonNumeric, clientParams()));
			Assert.Throws<InvalidParamsException>(() => new ConfigParams().setValues(ceeParams(), noValidClient));
		}
	}
}
