/*
 * Takes one race card URL, fills a RaceInfo and a list of HorseInfo through Scraping, and prints
 * the race header, then each runner followed by its past results. GetRaceInfo and GetHorseInfo
 * both read the same URL, and a false return from either ends the run with exit code 1.
 * GetHistoryInfo must run after GetHorseInfo because it works on the runners that call put in the
 * list. All three calls share one progress handler.
 */
using System;
using System.Collections.Generic;
using System.Text;

using RalleLor;

namespace Example
{
    // Reads a race card, its runners and their past results, and prints them.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // UTF8Encoding(false) writes no byte order mark, so non-ASCII names from the pages
            // print without a stray leading mark.
            Console.OutputEncoding = new UTF8Encoding(false);
            // Exit codes: 2 for a wrong argument count, 1 when nothing is found at the URL, 0 on
            // success.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Example.exe RACE_CARD_URL");
                return 2;
            }

            EventHandler Progress = (sender, e) =>
            {
                // The cast holds because Message.SendMessage_Progress always raises the event with
                // a MessageEventArgs.
                MessageEventArgs Mes = (MessageEventArgs)e;
                Console.WriteLine("  [{0} {1} of {2}]", Mes.Type, Mes.Value, Mes.Max);
            };

            RaceInfo Race = new RaceInfo();
            if (!Scraping.GetRaceInfo(Race, args[0], Progress))
            {
                Console.WriteLine("No race found at " + args[0]);
                return 1;
            }
            Console.WriteLine("{0} {1} {2} {3}{4}m", Race.RaceNum.Data, Race.RaceName.Data, Race.StartTime.Data, Race.TurfDirt.Data, Race.Distance.Data);

            List<HorseInfo> Horses = new List<HorseInfo>();
            if (!Scraping.GetHorseInfo(Horses, args[0], Progress))
            {
                Console.WriteLine("No runners found at " + args[0]);
                return 1;
            }
            // The result is not checked, so a runner with no readable history is printed with no
            // result lines under it.
            Scraping.GetHistoryInfo(Horses, Progress);

            foreach (HorseInfo H in Horses)
            {
                // The format {9:+0;-0;0} gives the weight change a sign: 4 prints as "+4", -2 as
                // "-2" and 0 as "0".
                Console.WriteLine("{0}-{1} {2} {3}{4} {5}kg {6} ({7}) {8}({9:+0;-0;0})", H.WakuNum.Data, H.HorseNum.Data, H.Horse.Data,
                    H.Gender.Data, H.Age.Data, H.Weight.Data, H.Jockey.Data, H.Barn.Data, H.HorseWeight.Data, H.HorseWeightDiff.Data);
                foreach (HistoryInfo R in H.History)
                {
                    Console.WriteLine("    {0} {1} {2}R {3} {4}{5}m {6} {7}/{8} {9} {10} {11}kg", R.H_Date.Data, R.H_Track.Data, R.H_RaceNum.Data,
                        R.H_RaceName.Data, R.H_TurfDirt.Data, R.H_Distance.Data, R.H_Condition.Data, R.H_Result.Data, R.H_Starters.Data,
                        R.H_Jockey.Data, R.H_Finish.Data, R.H_HorseWeight.Data);
                }
            }

            return 0;
        }
    }
}
