/*
 * Wraps native functions exported by CeeUtil.dll through P/Invoke. They create, cancel and query
 * two kinds of named job, a Bits job started on connect and a scheduler job started at a set time.
 * Both launch methods pass the path of the currently running executable, together with a
 * caller-supplied parameter string, to the native side. The boolean results come straight from the
 * native calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using LoggingUtil=com.hp.btb.cee.util.LoggingUtil;

namespace com.hp.btb.cee.lanucher
{
	public class LaunchManager
	{
		/// <summary>
		/// Initial capacity of the StringBuilder that _cleanBitsJob writes its error description
		/// into.
		/// </summary>
		const int MDL_STR = 256;
		const int MAX_STR = 1024;

		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_startBitsJob")]
		private static extern bool _startBitsJob(string _path_url,
			string _path_remoute_file, string _path_exe,
			string _job_name, string _param_exe);


		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_startSchedulerJob")]
		private static extern bool _startSchedulerJob(string _path_exe, string _job_name,
			string _param_exe, int _year, int _month, int _day,
			int _hour, int _minute);


		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_cleanBitsJob")]
		private static extern bool _cleanBitsJob(string job_name_id,
			StringBuilder objSBDescription, ref int _error_code);

		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_cleanSchedulerJob")]
		private static extern bool _cleanSchedulerJob(string job_name_id);

		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_isBitsJobRun")]
		private static extern bool _isBitsJobRun(string _job_name_id);

		[DllImportAttribute("CeeUtil.dll", EntryPoint = "_isSchedulerJobRun")]
		private static extern bool _isSchedulerJobRun(string _job_name_id);

		public LaunchManager()
		{

		}

		public bool launchOnConnect(string job_name_id, string _http_url,
			string _param_exe)
		{
			// Plain concatenation of the domain's base directory and friendly name, passed to the
			// native side as the program the job runs.
			string ExePath = System.AppDomain.CurrentDomain.BaseDirectory
				+ System.AppDomain.CurrentDomain.FriendlyName;

			// If USERPROFILE is not set, GetEnvironmentVariable returns null and the path becomes
			// just "\hpTemp.txt".
			string tmpFilePath = System.Environment.GetEnvironmentVariable(
				"USERPROFILE") + @"\hpTemp.txt";

			return _startBitsJob(_http_url, tmpFilePath, ExePath,
				job_name_id, _param_exe);
		}

		public bool launchOnScheduler(string job_name_id, DateTime objDT,
			string _param_exe)
		{
			string ExePath = System.AppDomain.CurrentDomain.BaseDirectory
				+ System.AppDomain.CurrentDomain.FriendlyName;

			// Only year through minute are passed, so seconds are dropped, and the DateTime is
			// passed as-is with no time zone conversion.
			return _startSchedulerJob(ExePath, job_name_id, _param_exe,
				objDT.Year, objDT.Month, objDT.Day, objDT.Hour, objDT.Minute);
		}

		public bool cancelOnConnect(string job_name_id, ref string _error_description, ref int _error_code)
		{
			bool flag = false;
			// A StringBuilder with capacity is marshalled as a writable buffer the native call can
			// fill.
			StringBuilder objSBDescription = new StringBuilder(MDL_STR);
			if(!(flag = _cleanBitsJob(job_name_id, objSBDescription,
				ref _error_code)))
			{
				// The description and log entry are produced only on failure; on success the
				// caller's _error_description is left as it was.
				_error_description = objSBDescription.ToString();
				LoggingUtil.writeLineError(" ERROR ! Description : " + _error_description +
					" Code : " + _error_code);
			}
			return flag;
		}

		public bool cancelOnScheduler(string job_name_id)
		{
			return _cleanSchedulerJob(job_name_id);
		}

		public bool hasOnConnect(string _job_name_id)
		{
			return _isBitsJobRun(_job_name_id);
		}

		public bool hasOnScheduler(string _job_name_id)
		{
			return _isSchedulerJobRun(_job_name_id);
		}

		/// <summary>
		/// Both results are ignored, and the Bits failure is only logged through cancelOnConnect.
		/// </summary>
		public void cancelAll(string _job_name_bits_id, string _job_name_scheduler_id)
		{
			int _error_code = 0;
			string _error_description = null;

			cancelOnConnect(_job_name_bits_id, ref _error_description, ref _error_code);
			_cleanSchedulerJob(_job_name_scheduler_id);
		}
	}
}
