/*
 * Shows full-screen ads through a provider. A skippable interstitial and a rewarded video use
 * their own placements; the form with an action calls it only when the ad was watched to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class MAdController : DockStation.Module
{
	public enum ADProvider
	{
		UnityAD
	}

	[Header("Placement ids")]
	public string placementInterstitial = "video";
	public string placementRewarded = "rewardedVideo";

	/// <summary>
	/// Показать рекламу: пропускаемую или досматриваемую до конца
	/// </summary>
	public void ShowInterstitial(bool skippable)
	{
		Show(skippable ? placementInterstitial : placementRewarded, null);
	}

	public void ShowInterstitial(ADProvider provider)
	{
		ShowInterstitial(true);
	}

	/// <summary>
	/// Показать рекламу за награду: действие выполняется, только если реклама досмотрена
	/// </summary>
	public void ShowInterstitial(System.Action onFinished, ADProvider provider)
	{
		Show(placementRewarded, onFinished);
	}

	void Show(string placement, System.Action onFinished)
	{
		Advertisement.Show(placement, new ShowOptions
		{
			resultCallback = (ShowResult result) =>
			{
				if (result == ShowResult.Finished && onFinished != null)
					onFinished();
			}
		});
	}
}
