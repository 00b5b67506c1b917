using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using RalleLor;
using Xunit;

public class ScrapingTests
{
    // The stand-in pages of stubs/web, read by file:// URL.
    private static string Page(string Name)
    {
        // Climbs four directories from the test output folder to reach stubs/web. If the output
        // folder sits at a different depth, every page path breaks.
        string Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "web");
        return new Uri(Path.GetFullPath(Path.Combine(Dir, Name))).AbsoluteUri;
    }

    private static readonly string RaceCard = Page("race/shutuba.html");
    private static readonly string HorsePage = Page("horse/2021100001.html");
    private static readonly string NoPage = Page("horse/2019100003.html");

    [Fact]
    public void GetHtmlText_DecodesEucJp_AndGivesEmptyForMissingPage()
    {
        Assert.Contains("ジャパン カップ", Scraping.GetHtmlText(RaceCard));
        // An unreadable page gives an empty string rather than an exception.
        Assert.Equal("", Scraping.GetHtmlText(NoPage));
    }

    [Fact]
    public void GetRaceInfo_ReadsTheNameBoxOnly()
    {
        RaceInfo Info = new RaceInfo();

        Assert.True(Scraping.GetRaceInfo(Info, RaceCard, null));
        Assert.Equal("11R", Info.RaceNum.Data);
        Assert.Equal("ジャパンカップ", Info.RaceName.Data);
        Assert.Equal("15:40", Info.StartTime.Data);
        Assert.Equal("芝", Info.TurfDirt.Data);
        Assert.Equal(2400, Info.Distance.Data);
    }

    [Fact]
    public void GetRaceInfo_FalseForEmptyUrlOrNoNameBox()
    {
        Assert.False(Scraping.GetRaceInfo(new RaceInfo(), "", null));
        // HorsePage is readable but has no name box, so the false comes from the missing box and
        // not from a failed read.
        Assert.False(Scraping.GetRaceInfo(new RaceInfo(), HorsePage, null));
    }

    [Fact]
    public void GetRaceInfo_LeavesCourseUnchangedWithoutSlash()
    {
        string FileName = Path.Combine(Path.GetTempPath(), "shutuba_noslash.html");
        // The page's RaceData01 has no slash, so GetRaceInfo still succeeds while TurfDirt and
        // Distance keep their defaults.
        File.WriteAllText(FileName, "<div class=\"RaceList_NameBox\"><div class=\"RaceName\">未定</div><div class=\"RaceData01\">発走時刻未定</div></div>", System.Text.Encoding.GetEncoding("EUC-JP"));
        RaceInfo Info = new RaceInfo();

        Assert.True(Scraping.GetRaceInfo(Info, new Uri(FileName).AbsoluteUri, null));
        Assert.Equal("未定", Info.RaceName.Data);
        Assert.Equal("", Info.TurfDirt.Data);
        Assert.Equal(0, Info.Distance.Data);
    }

    [Fact]
    public void GetHorseInfo_ReadsEveryRunner_AndEndsProgress()
    {
        List<HorseInfo> List = new List<HorseInfo>();
        List<MessageEventArgs> Messages = new List<MessageEventArgs>();

        // The handler records each event in the order raised, so Messages.Last() is the final
        // message.
        Assert.True(Scraping.GetHorseInfo(List, RaceCard, (s, e) => Messages.Add((MessageEventArgs)e)));

        Assert.Equal(3, List.Count);
        HorseInfo First = List[0];
        Assert.Equal(1, First.WakuNum.Data);
        Assert.Equal(1, First.HorseNum.Data);
        Assert.Equal("サクラ ホープ", First.Horse.Data);
        Assert.Equal("http://localhost:8000/horse/2021100001.html", First.HorseLink.Data);
        Assert.Equal("牡", First.Gender.Data);
        Assert.Equal(3, First.Age.Data);
        Assert.Equal(57.0, First.Weight.Data);
        Assert.Equal("武一郎", First.Jockey.Data);
        Assert.Equal("http://localhost:8000/jockey/01.html", First.JockeyLink.Data);
        Assert.Equal("美浦佐藤", First.Barn.Data);
        Assert.Equal(480.0, First.HorseWeight.Data);
        Assert.Equal(4.0, First.HorseWeightDiff.Data);
        // Skip(1) checks the genders of the second and third runners, in order.
        Assert.Equal(new[] { "牝", "セ" }, List.Skip(1).Select(h => h.Gender.Data));
        Assert.Equal(-2.0, List[1].HorseWeightDiff.Data);
        // A body weight that cannot be read leaves the default 0.0.
        Assert.Equal(0.0, List[2].HorseWeight.Data);

        // With three runners, a Mes_Progress with Max 3 and Value 2 must appear among the
        // messages.
        Assert.Contains(Messages, m => m.Type == MessageType.Mes_Progress && m.Max == 3 && m.Value == 2);
        Assert.Equal(MessageType.Mes_ProgressEnd, Messages.Last().Type);
    }

    [Fact]
    public void GetHorseInfo_FalseWithoutRunnerRows_KeepsTheList()
    {
        HorseInfo Old = new HorseInfo();
        // The list starts with Old so the test can show that a page without runner rows leaves the
        // list as it was instead of clearing it.
        List<HorseInfo> List = new List<HorseInfo> { Old };
        List<MessageEventArgs> Messages = new List<MessageEventArgs>();

        Assert.False(Scraping.GetHorseInfo(List, HorsePage, (s, e) => Messages.Add((MessageEventArgs)e)));
        Assert.Same(Old, Assert.Single(List));
        // Progress is ended even when GetHorseInfo returns false.
        Assert.Equal(MessageType.Mes_ProgressEnd, Messages.Last().Type);
    }

    [Fact]
    public void GetHistoryInfo_ReadsEachResultRow()
    {
        HorseInfo Horse = new HorseInfo();
        // Setting HorseLink directly lets GetHistoryInfo read a results page without a race card.
        Horse.HorseLink.Data = HorsePage;
        List<MessageEventArgs> Messages = new List<MessageEventArgs>();

        Scraping.GetHistoryInfo(new List<HorseInfo> { Horse }, (s, e) => Messages.Add((MessageEventArgs)e));

        // One HistoryInfo is added per result row, and the page has two rows.
        Assert.Equal(2, Horse.History.Count);
        HistoryInfo Row = Horse.History[0];
        Assert.Equal("2026/11/01", Row.H_Date.Data);
        Assert.Equal("東京", Row.H_Track.Data);
        Assert.Equal("晴", Row.H_Weather.Data);
        Assert.Equal(11, Row.H_RaceNum.Data);
        Assert.Equal("天皇賞(秋)", Row.H_RaceName.Data);
        Assert.Equal(18, Row.H_Starters.Data);
        Assert.Equal(1, Row.H_WakuNum.Data);
        Assert.Equal(1, Row.H_HorseNum.Data);
        Assert.Equal(3.5, Row.H_Odds.Data);
        Assert.Equal(2, Row.H_Favorite.Data);
        Assert.Equal(1, Row.H_Result.Data);
        Assert.Equal("武一郎", Row.H_Jockey.Data);
        Assert.Equal("http://localhost:8000/jockey/01.html", Row.H_JockeyLink.Data);
        Assert.Equal(57.0, Row.H_Weight.Data);
        Assert.Equal("芝", Row.H_TurfDirt.Data);
        Assert.Equal(2000, Row.H_Distance.Data);
        Assert.Equal("良", Row.H_Condition.Data);
        Assert.Equal("1:57.4", Row.H_Finish.Data);
        Assert.Equal(-0.2, Row.H_Margin.Data);
        Assert.Equal("3_3_2_1", Row.H_Position.Data);
        Assert.Equal(35.2, Row.H_Pace_1.Data);
        Assert.Equal(34.1, Row.H_Pace_2.Data);
        Assert.Equal(33.8, Row.H_Pace_3F.Data);
        Assert.Equal(480.0, Row.H_HorseWeight.Data);
        Assert.Equal(4.0, Row.H_HorseWeightDiff.Data);

        // "ハナ", "前" and "計不" are not numbers or passing orders, so they leave their fields unset.
        Row = Horse.History[1];
        Assert.Equal("ダ", Row.H_TurfDirt.Data);
        Assert.Equal(0.0, Row.H_Margin.Data);
        Assert.Equal("", Row.H_Position.Data);
        Assert.Equal(0.0, Row.H_HorseWeight.Data);
        Assert.Equal(MessageType.Mes_ProgressEnd, Messages.Last().Type);
    }

    [Fact]
    public void GetHistoryInfo_KeepsHistoryWithoutLink_EmptiesItForMissingPage()
    {
        HorseInfo NoLink = new HorseInfo();
        NoLink.History.Add(new HistoryInfo());
        HorseInfo Missing = new HorseInfo();
        Missing.HorseLink.Data = NoPage;
        Missing.History.Add(new HistoryInfo());

        // A null handler is accepted, and no messages are raised.
        Scraping.GetHistoryInfo(new List<HorseInfo> { NoLink, Missing }, null);

        Assert.Single(NoLink.History);
        // A link to an unreadable page empties History, while a runner with no link keeps its
        // entries.
        Assert.Empty(Missing.History);
    }
}
