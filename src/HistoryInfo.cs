/*
 * Holds one past race of a runner as separate InfoItem values. Each starts at an empty string or
 * zero, so a field that the page did not supply, or could not be parsed, reads as that default. In
 * the tests, a margin cell that is not a number leaves H_Margin at 0.0.
 */
namespace RalleLor
{
    /// <summary>
    /// One past result of a runner, one row of its results table.
    /// </summary>
    public class HistoryInfo
    {
        public InfoItem<string> H_Date { get; } = new InfoItem<string>("");
        public InfoItem<string> H_Track { get; } = new InfoItem<string>("");
        public InfoItem<string> H_Weather { get; } = new InfoItem<string>("");
        public InfoItem<int> H_RaceNum { get; } = new InfoItem<int>(0);
        public InfoItem<string> H_RaceName { get; } = new InfoItem<string>("");
        public InfoItem<int> H_Starters { get; } = new InfoItem<int>(0);
        public InfoItem<int> H_WakuNum { get; } = new InfoItem<int>(0);
        public InfoItem<int> H_HorseNum { get; } = new InfoItem<int>(0);
        public InfoItem<double> H_Odds { get; } = new InfoItem<double>(0.0);
        public InfoItem<int> H_Favorite { get; } = new InfoItem<int>(0);
        public InfoItem<int> H_Result { get; } = new InfoItem<int>(0);
        public InfoItem<string> H_Jockey { get; } = new InfoItem<string>("");
        public InfoItem<string> H_JockeyLink { get; } = new InfoItem<string>("");
        /// <summary>
        /// H_Weight is a separate value from H_HorseWeight; in the tests they read 57.0 and 480.0.
        /// </summary>
        public InfoItem<double> H_Weight { get; } = new InfoItem<double>(0.0);
        public InfoItem<string> H_TurfDirt { get; } = new InfoItem<string>("");
        public InfoItem<int> H_Distance { get; } = new InfoItem<int>(0);
        public InfoItem<string> H_Condition { get; } = new InfoItem<string>("");
        /// <summary>
        /// H_Finish stays text because a value such as "1:57.4" is minutes and seconds, not a plain
        /// number.
        /// </summary>
        public InfoItem<string> H_Finish { get; } = new InfoItem<string>("");
        /// <summary>
        /// The margin can be negative, as with -0.2 in the tests.
        /// </summary>
        public InfoItem<double> H_Margin { get; } = new InfoItem<double>(0.0);
        /// <summary>
        /// Passing orders are joined by underscores, such as "3_3_2_1". The field is left empty
        /// when the cell is not a passing order.
        /// </summary>
        public InfoItem<string> H_Position { get; } = new InfoItem<string>("");
        public InfoItem<double> H_Pace_1 { get; } = new InfoItem<double>(0.0);
        public InfoItem<double> H_Pace_2 { get; } = new InfoItem<double>(0.0);
        public InfoItem<double> H_Pace_3F { get; } = new InfoItem<double>(0.0);
        public InfoItem<double> H_HorseWeight { get; } = new InfoItem<double>(0.0);
        /// <summary>
        /// The change is signed, for example 4.0 or -2.0.
        /// </summary>
        public InfoItem<double> H_HorseWeightDiff { get; } = new InfoItem<double>(0.0);
    }
}
