/*
 * Exercises LaunchManager's scheduler jobs and download jobs under a job name that is unique to
 * each test instance. A scheduler job is listed after launch and gone after cancel, and a second
 * cancel returns false. The download job points at a port that nothing listens on, so it cannot
 * succeed; it stays listed until cancelled. A cancel after it is gone still fills in a description
 * that contains the job name and a non-zero code.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using com.hp.btb.cee.lanucher;

namespace com.hp.btb.cee.tests
{
	public class LauncherTests
	{
		private readonly string mJob = "cee-test-" + Guid.NewGuid().ToString("N");
		private readonly LaunchManager mManager = new LaunchManager();

		/// <summary>
		/// Binding to port 0 gets a free port, and stopping the listener at once leaves that port
		/// closed for the download job.
		/// </summary>
		private static string closedPortUrl()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://127.0.0.1:" + port + "/config";
		}

		[Fact]
		public void SchedulerJobIsListedUntilCancelled()
		{
			Assert.True(mManager.launchOnScheduler(mJob, DateTime.Now.AddMinutes(2), "--run"));
			Assert.True(mManager.hasOnScheduler(mJob));
			Assert.True(mManager.cancelOnScheduler(mJob));
			Assert.False(mManager.hasOnScheduler(mJob));
			Assert.False(mManager.cancelOnScheduler(mJob));
		}

		[Fact]
		public void DownloadJobRetriesUntilCancelled()
		{
			string description = null;
			int code = 0;

			Assert.True(mManager.launchOnConnect(mJob, closedPortUrl(), "--run"));
			// The wait lets the download job run before the checks below.
			Thread.Sleep(500);
			Assert.True(mManager.hasOnConnect(mJob));
			Assert.True(mManager.cancelOnConnect(mJob, ref description, ref code));
			Assert.False(mManager.hasOnConnect(mJob));

			Assert.False(mManager.cancelOnConnect(mJob, ref description, ref code));
			Assert.Contains(mJob, description);
			Assert.NotEqual(0, code);
		}

		[Fact]
		public void CancelAllRemovesBothJobs()
		{
			Assert.True(mManager.launchOnConnect(mJob, closedPortUrl(), "--run"));
			Assert.True(mManager.launchOnScheduler(mJob, DateTime.Now.AddMinutes(2), "--run"));
			// The same name is passed for both jobs, and cancelAll removes both.
			mManager.cancelAll(mJob, mJob);
			Assert.False(mManager.hasOnConnect(mJob));
			Assert.False(mManager.hasOnScheduler(mJob));
		}
	}
}
