// Stand-in for GoogleMobileAds.Api (an ad service): no ads are fetched; each call writes what it would
// do, and an interstitial closes as soon as it is shown.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition
	{
		Top
	}

	public class BannerView
	{
		public BannerView(string UnitId, AdSize Size, AdPosition Position)
		{
		}

		public void LoadAd(AdRequest Request) => Console.WriteLine("Banner loaded");
		public void Show() => Console.WriteLine("Banner shown");
		public void Hide() => Console.WriteLine("Banner hidden");
		public void Destroy() => Console.WriteLine("Banner destroyed");
	}

	public class InterstitialAd
	{
		bool Loaded;

		public InterstitialAd(string UnitId)
		{
		}

		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest Request) => Loaded = true;
		public bool IsLoaded() => Loaded;
		public void Destroy() => Console.WriteLine("Interstitial destroyed");

		public void Show()
		{
			Console.WriteLine("Interstitial ad shown");
			Loaded = false;
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
