// Stand-in for the UM_GameAnalytics namespace (Umeng's game analytics plug-in), which CoinGroup names with `using`
// but takes nothing from. A namespace only reaches another assembly through a type, hence the empty marker class.
namespace UM_GameAnalytics
{
    internal static class Marker { }
}
