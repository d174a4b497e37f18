// Stand-in for the Google Mobile Ads SDK: the banner only records whether it is showing; no ad service is contacted.
namespace GoogleMobileAds.Api;

public enum AdPosition { Top }
public class AdSize { public static readonly AdSize Banner = new(); }

public class AdRequest {
    public class Builder {
        public Builder AddTestDevice(string deviceId) => this;
        public AdRequest Build() => new();
    }
}

public class BannerView {
    public bool Visible { get; private set; }
    public BannerView(string adUnitId, AdSize size, AdPosition position) { }
    public void LoadAd(AdRequest request) => Visible = true;
    public void Show() => Visible = true;
    public void Hide() => Visible = false;
}
