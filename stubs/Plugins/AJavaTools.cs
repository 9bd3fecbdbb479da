// Stand-in for the AJavaTools Android bridge plugin: this is not an Android build and there is no
// device behind it, so the store checks answer false and the device is not rooted; the launches are
// counted in PlayerPrefs, and the logged events go to Analytics.Events.
using UnityEngine;

namespace AJavaTools
{
	/// <summary>Which Android store the build was made for.</summary>
	public static class Properties
	{
		public static bool IsBuildGoogle()
		{
			return false;
		}

		public static bool IsBuildTStore()
		{
			return false;
		}

		public static bool IsBuildAmazon()
		{
			return false;
		}
	}

	public static class DeviceInfo
	{
		public static bool IsDeviceRooted()
		{
			return false;
		}
	}

	public static class Util
	{
		private const string FirstLaunchKey = "AJavaTools.FirstLaunchRecorded";
		private const string LaunchCountKey = "AJavaTools.LaunchCount";
		private const string VersionRunCountKey = "AJavaTools.RunCount.";

		// This process's launch, once counted, and the count of this build's launches before it.
		private static bool _launchRecorded;
		private static int _runCountThisVersion;

		/// <summary>True until the first launch has been recorded in PlayerPrefs; the first call records it.</summary>
		public static bool IsFirstLaunch()
		{
			RecordLaunch();
			if (PlayerPrefs.HasKey(FirstLaunchKey)) return false;
			PlayerPrefs.SetInt(FirstLaunchKey, 1);
			PlayerPrefs.Save();
			return true;
		}

		/// <summary>The launches of this build (BuildInfo.buildTag) recorded before this one: 0 on its first.</summary>
		public static int GetRunCountThisVersion()
		{
			RecordLaunch();
			return _runCountThisVersion;
		}

		/// <summary>Reports that the expansion file (OBB) was checked at start.</summary>
		public static void LogEventOBB()
		{
			Analytics.Record("AJavaTools", "LogEventOBB");
		}

		/// <summary>Reports that the saved data was restored at start.</summary>
		public static void LogEventDataRestored()
		{
			Analytics.Record("AJavaTools", "LogEventDataRestored");
		}

		// Counts this launch in PlayerPrefs once, at the first question asked in this process;
		// PlayerPrefs wiped since then (a fresh install) has it counted again.
		private static void RecordLaunch()
		{
			if (_launchRecorded && PlayerPrefs.HasKey(LaunchCountKey)) return;
			string versionKey = VersionRunCountKey + Zenmetor.UnityBuildSystem.BuildInfo.buildTag;
			_runCountThisVersion = PlayerPrefs.GetInt(versionKey, 0);
			PlayerPrefs.SetInt(LaunchCountKey, PlayerPrefs.GetInt(LaunchCountKey, 0) + 1);
			PlayerPrefs.SetInt(versionKey, _runCountThisVersion + 1);
			PlayerPrefs.Save();
			_launchRecorded = true;
		}
	}
}
