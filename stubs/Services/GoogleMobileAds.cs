// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): banners that load on a later frame and print when
// they appear or hide, and an interstitial that loads a short while after LoadAd; showing it is printed and covers
// the game (OnApplicationPause) until it raises OnAdClosed on a later frame.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly AdSize m_size;
        bool m_loaded, m_visible = true, m_shown, m_destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { m_size = adSize; }

        void Refresh()
        {
            bool shown = m_loaded && m_visible && !m_destroyed;
            if (shown == m_shown) return;
            m_shown = shown;
            StandIn.Engine.Print(string.Format("ad banner {0}x{1} {2}", m_size.Width, m_size.Height, shown ? "shown" : "hidden"));
        }

        public void LoadAd(AdRequest request) { StandIn.Later.Run(0f, () => { m_loaded = true; Refresh(); }); }
        public void Show() { m_visible = true; Refresh(); }
        public void Hide() { m_visible = false; Refresh(); }
        public void Destroy() { m_destroyed = true; Refresh(); }
    }

    public class InterstitialAd
    {
        const float LoadSeconds = 1f, ViewSeconds = 0.5f;
        bool m_loading, m_loaded, m_destroyed;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            if (m_loading || m_loaded || m_destroyed) return;
            m_loading = true;
            StandIn.Later.Run(LoadSeconds, () => { m_loading = false; m_loaded = !m_destroyed; });
        }

        public bool IsLoaded() { return m_loaded; }

        public void Show()
        {
            if (!m_loaded || m_destroyed) return;
            m_loaded = false;
            StandIn.Later.FullScreen("ad interstitial shown", ViewSeconds, () => { if (!m_destroyed) OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy() { m_destroyed = true; m_loaded = false; }
    }
}
