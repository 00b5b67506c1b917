namespace RalleLor
{
    /// <summary>
    /// One value of a RaceInfo, HorseInfo or HistoryInfo, read and written through Data.
    /// </summary>
    public class InfoItem<T>
    {
        public T Data { get; set; }

        public InfoItem(T Init)
        {
            Data = Init;
        }
    }
}
