// Stand-in for the Google Mobile Ads plugin: no ad is fetched or drawn. Banners and interstitials
// record what they are asked to do as [ads] lines; a load request counts as loaded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		/// <summary>Stand-in only: whether the banner is on screen.</summary>
		public bool shown = false;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			Engine.Record("[ads] banner made, at the " + position.ToString().ToLower());
		}

		public void LoadAd(AdRequest request)
		{
			Engine.Record("[ads] banner loaded");
		}

		public void Show()
		{
			if (!shown)
				Engine.Record("[ads] banner shown");
			shown = true;
		}

		public void Hide()
		{
			if (shown)
				Engine.Record("[ads] banner hidden");
			shown = false;
		}
	}

	public class InterstitialAd
	{
		bool loaded = false;
#pragma warning disable 67 // nobody closes or leaves an ad here
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
#pragma warning restore 67

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			Engine.Record("[ads] interstitial loaded");
			if (AdLoaded != null)
				AdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			Engine.Record("[ads] interstitial shown");
			if (AdOpened != null)
				AdOpened(this, EventArgs.Empty);
		}
	}
}
