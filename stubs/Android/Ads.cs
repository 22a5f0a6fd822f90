// Stand-ins for the Java ad helpers called through AndroidJavaClass: com.game.admob.AdBannerHelper (banner),
// com.game.featured.Interstitial and com.game.featured.FeaturedHelperJNI (full-screen and exit ads). They show nothing;
// the exit dialogs asked for are recorded.
namespace com.game.admob
{
    public static class AdBannerHelper
    {
        public static void showAd(string position) { }
        public static void hideAd() { }
    }
}

namespace com.game.featured
{
    public static class Interstitial
    {
        public static void showInterstitial() { }
    }

    public static class FeaturedHelperJNI
    {
        // the types of the dialogs asked for, in order
        public static readonly System.Collections.Generic.List<int> Opened = new System.Collections.Generic.List<int>();

        public static void openFeaturedDialogJni(int type) => Opened.Add(type);
    }
}
