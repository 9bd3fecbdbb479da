// Stand-in for the maker's build system plugin (Zenmetor.UnityBuildSystem): the tags the build was made
// with come from the settings GAME_BUILD_TAG and GAME_ASSETBUNDLE_UPLOAD_TAG, "dev" when unset.
using System;

namespace Zenmetor.UnityBuildSystem
{
	public static class BuildInfo
	{
		public static string buildTag
		{
			get { return Setting("GAME_BUILD_TAG"); }
		}

		/// <summary>The tag the asset bundles of this build were uploaded under.</summary>
		public static string assetbundleUploadTag
		{
			get { return Setting("GAME_ASSETBUNDLE_UPLOAD_TAG"); }
		}

		private static string Setting(string name)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? "dev" : value;
		}
	}
}
