namespace RalleLor
{
    /// <summary>
    /// The race header read from a race card by Scraping.GetRaceInfo.
    /// </summary>
    public class RaceInfo
    {
        public InfoItem<string> RaceNum { get; } = new InfoItem<string>("");
        public InfoItem<string> RaceName { get; } = new InfoItem<string>("");
        public InfoItem<string> StartTime { get; } = new InfoItem<string>("");
        public InfoItem<string> TurfDirt { get; } = new InfoItem<string>("");
        public InfoItem<int> Distance { get; } = new InfoItem<int>(0);
    }
}
