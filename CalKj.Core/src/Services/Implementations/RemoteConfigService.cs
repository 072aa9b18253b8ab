/*
 * Fetches the app's remote configuration as JSON from an HTTP API and maps it to
 * RemoteCalKjConfig, returning null when anything fails.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CalKj.Core.Dtos;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Services.Contracts;

namespace CalKj.Core.Services.Implementations
{
	public class RemoteConfigService : IRemoteConfigService
	{
		private HttpClient _client;
		private const string _baseUrl = "https://calkjapi.example";

		public RemoteConfigService()
		{
			_client = new HttpClient();
			// The CALKJ_API_URL environment variable overrides the built-in base address. The
			// trailing slash lets the relative path RemoteConfig resolve beneath that address
			// rather than replace its last segment.
			_client.BaseAddress = new Uri((Environment.GetEnvironmentVariable("CALKJ_API_URL") ?? _baseUrl) + "/");
		}

		public async Task<RemoteCalKjConfig> GetRemoteConfig()
		{
			using (new PerfTimerLogger(nameof(GetRemoteConfig)))
			{
				try
				{

					var request = new HttpRequestMessage(HttpMethod.Get, "RemoteConfig");

					var response = await _client.SendAsync(request);
					// A non-success status throws here, so it ends in the same null result as
					// network and parse errors, logged at Debug level.
					response.EnsureSuccessStatusCode();

					var responseString = response.Content.ReadAsStringAsync().Result;
					return await responseString.FromJson<RemoteCalKjConfig>();
				}
				catch (Exception e)
				{
					Logging.Log(e, LogLevel.Debug);                 
				}

				return null;
			}
		}
	}
}
