/*
 * Supplies the ads client: every call constructs a fresh Android client, whatever platform runs.
 */
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Android;

namespace AppodealAds.Unity
{
	internal class AppodealAdsClientFactory
	{
		internal static IAppodealAdsClient GetAppodealAdsClient ()
		{
			var appodealClient = new AndroidAppodealClient ();
			return appodealClient;
		}
	}
}
