/*
 * Holds one runner of a race card as InfoItem values with empty or zero defaults. It also has a
 * History list that the runner owns. The property has only a getter, so Scraping adds to and
 * clears this same list rather than replacing it.
 */
using System.Collections.Generic;

namespace RalleLor
{
    /// <summary>
    /// One runner of a race card, read by Scraping.GetHorseInfo; History is filled by
    /// Scraping.GetHistoryInfo.
    /// </summary>
    public class HorseInfo
    {
        public InfoItem<int> WakuNum { get; } = new InfoItem<int>(0);
        public InfoItem<int> HorseNum { get; } = new InfoItem<int>(0);
        public InfoItem<string> Horse { get; } = new InfoItem<string>("");
        /// <summary>
        /// GetHistoryInfo reads results from this URL. When the link is empty, the runner's
        /// existing History is kept unchanged.
        /// </summary>
        public InfoItem<string> HorseLink { get; } = new InfoItem<string>("");
        public InfoItem<string> Gender { get; } = new InfoItem<string>("");
        public InfoItem<int> Age { get; } = new InfoItem<int>(0);
        public InfoItem<double> Weight { get; } = new InfoItem<double>(0.0);
        public InfoItem<string> Jockey { get; } = new InfoItem<string>("");
        public InfoItem<string> JockeyLink { get; } = new InfoItem<string>("");
        public InfoItem<string> Barn { get; } = new InfoItem<string>("");
        public InfoItem<double> HorseWeight { get; } = new InfoItem<double>(0.0);
        public InfoItem<double> HorseWeightDiff { get; } = new InfoItem<double>(0.0);

        public List<HistoryInfo> History { get; } = new List<HistoryInfo>();
    }
}
