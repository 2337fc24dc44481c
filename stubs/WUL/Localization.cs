// Stand-in for the WUL control library: no language file ships, so every text is its default.
namespace WUL.Localization
{
    public static class ML
    {
        public static string GetText(string key, string defaultText)
        {
            return defaultText;
        }
    }
}
