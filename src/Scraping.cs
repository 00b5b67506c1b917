/*
 * Downloads racing web pages as EUC-JP text and extracts race details, runner rows and each
 * horse's past results with HtmlAgilityPack XPath queries. GetHtmlText is the one fetch point, and
 * GetRaceInfo, GetHorseInfo and GetHistoryInfo each parse its text and write into RaceInfo or
 * HorseInfo objects that the caller owns. GetHistoryInfo follows the HorseLink values that
 * GetHorseInfo stores, so runner rows are normally scraped first. Subtrees are parsed again into
 * fresh documents so that '//' queries search only one block or row, and cell text goes through
 * GetInnerStr. The two list methods report progress through MessageEvent and send a progress-end
 * message in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Text.RegularExpressions;

using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace RalleLor
{
    public static class Scraping
    {
        /// <summary>
        /// Returns the whole response body, decoded as EUC-JP whatever charset the server declares,
        /// or "" if anything throws. Callers therefore cannot tell an empty page from a failed
        /// request.
        /// </summary>
        public static string GetHtmlText(string Url)
        {
            try
            {
                string HtmlText = "";
                WebRequest WebReq = WebRequest.Create(Url);

                Encoding ENCODE = Encoding.GetEncoding("EUC-JP");

                using (WebResponse WebRes = WebReq.GetResponse())
                {
                    using (Stream WebStream = WebRes.GetResponseStream())
                    {
                        using (StreamReader Reader = new StreamReader(WebStream, ENCODE))
                        {
                            HtmlText = Reader.ReadToEnd();
                        }
                    }
                }

                return HtmlText;
            }
            catch
            {
                return "";
            }
        }



        /// <summary>
        /// Returns false only on bad arguments, a failed fetch or a missing name box; otherwise
        /// true, even when some fields were not found. Fields that are not found keep the values
        /// Info already held, because Info is not reset here.
        /// </summary>
        public static bool GetRaceInfo(RaceInfo Info, string Url, EventHandler MessageEvent)
        {
            try
            {
                // 引数チェック
                if (Info == null || Url == null || Url == "") { return false; }

                // ネット情報の取得
                string HtmlText = GetHtmlText(Url);
                // GetHtmlText reports every failure as "", so this check stands for a failed
                // fetch.
                if (HtmlText == "") { return false; }


                HtmlDocument HtmlDoc = new HtmlDocument();
                HtmlDoc.LoadHtml(HtmlText);


                HtmlNodeCollection NodeCollection;

                // 範囲指定
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//div[starts-with(@class, 'RaceList_NameBox')]");
                // SelectNodes returns null rather than an empty collection when nothing matches,
                // so after this check index 0 is valid.
                if (NodeCollection == null) { return false; }
                // Reloads the same document with only the first name box's inner HTML. An absolute
                // '//' query searches from the document root, so without this the queries below
                // could match elements elsewhere on the page.
                HtmlDoc.LoadHtml(NodeCollection[0].InnerHtml);


                //-------------------------

                // レース番号
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//span[starts-with(@class, 'RaceNum')]");
                // Two page layouts are handled: a span whose class starts with RaceNum, and
                // otherwise a div whose class starts with Race_Num.
                if (NodeCollection != null)
                {
                    Info.RaceNum.Data = GetInnerStr(NodeCollection[0]);
                }
                else
                {
                    NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//div[starts-with(@class, 'Race_Num')]");
                    if (NodeCollection != null)
                    {
                        Info.RaceNum.Data = GetInnerStr(NodeCollection[0]);
                    }
                }

                // レース名
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//div[starts-with(@class, 'RaceName')]");
                if (NodeCollection != null)
                {
                    Info.RaceName.Data = GetInnerStr(NodeCollection[0]);
                }

                // 発走時刻 / 芝ダ / 距離
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//div[starts-with(@class, 'RaceData01')]");
                if (NodeCollection != null)
                {
                    // GetInnerStr has already removed newlines and spaces, so "15:40発走 / 芝1600m"
                    // becomes "15:40/芝1600m" once "発走" is dropped.
                    string HtmlStr = GetInnerStr(NodeCollection[0]).Replace("発走", "");
                    // The text is expected to read like "15:40/芝1600m(右)": str[0] becomes the
                    // start time and str[1] supplies both surface and distance. Text with no '/'
                    // sets only the start time and leaves surface and distance unchanged.
                    string[] str = HtmlStr.Split('/');

                    Info.StartTime.Data = str[0];
                    // This early return still reports success, because the start time has been
                    // stored.
                    if (str.Length < 2) { return true; }
                    if (str[1].Contains("芝"))
                    {
                        Info.TurfDirt.Data = "芝";
                    }
                    // This test runs after the turf test, so text that contains both characters
                    // ends up as "ダ".
                    if (str[1].Contains("ダ"))
                    {
                        Info.TurfDirt.Data = "ダ";
                    }

                    // Every non-digit is removed from str[1], so "芝1600m(右)" gives "1600". Text
                    // after a second '/' is never read.
                    HtmlStr = Regex.Replace(str[1], @"[^0-9]", "");
                    int Distance;
                    if (int.TryParse(HtmlStr, out Distance))
                    {
                        Info.Distance.Data = Distance;
                    }
                }


                return true;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Info is cleared only after the runner rows are found, so an early false return leaves
        /// the caller's list unchanged. Exceptions are not caught here, but the finally block still
        /// ends the progress display.
        /// </summary>
        public static bool GetHorseInfo(List<HorseInfo> Info, string Url, EventHandler MessageEvent)
        {
            try
            {
                // 引数チェック
                if (Info == null || Url == null || Url == "") { return false; }

                // プログレス
                Message.SendMessage_Progress(MessageType.Mes_Progress, 10, 1, MessageEvent);

                // ネット情報の取得
                string HtmlText = GetHtmlText(Url);
                if (HtmlText == "") { return false; }


                HtmlDocument HtmlDoc = new HtmlDocument();
                HtmlDoc.LoadHtml(HtmlText);


                // 範囲指定
                HtmlNodeCollection NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//tr[@class=\"HorseList\"]");
                if (NodeCollection == null) { return false; }



                Info.Clear();
                for(int i=0;i< NodeCollection.Count;i++)
                {
                    // プログレス
                    Message.SendMessage_Progress(MessageType.Mes_Progress, NodeCollection.Count, i, MessageEvent);
                    
                    // 分割して取得
                    HorseInfo temp;
                    // Every matched row adds one entry, even if none of its cells parse, so the
                    // list order matches the row order on the page.
                    GetHorseInfo(NodeCollection[i], out temp);
                    Info.Add(temp);
                }


                return true;
            }
            finally
            {
                // プログレス
                Message.SendMessage_Progress(MessageType.Mes_ProgressEnd, 0, 0, MessageEvent);
            }
        }
        /// <summary>
        /// Parses one runner row. The row's inner HTML is loaded into its own document so that '//'
        /// queries cannot reach other rows. Each field is written only when its cell is found and
        /// parses, and otherwise keeps the HorseInfo default.
        /// </summary>
        private static void GetHorseInfo(HtmlNode Node, out HorseInfo Info)
        {
            Info = new HorseInfo();

            HtmlDocument HtmlDoc = new HtmlDocument();
            HtmlDoc.LoadHtml(Node.InnerHtml);

            string HtmlStr;
            HtmlNodeCollection NodeCollection;


            // 枠番
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Waku')]");
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);

                int WakuNum;
                // A cell that is not a whole number, such as an empty one, leaves WakuNum unset.
                if (int.TryParse(HtmlStr, out WakuNum))
                {
                    Info.WakuNum.Data = WakuNum;
                }
            }

            // 馬番
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Umaban')]");
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);

                int HorseNum;
                if (int.TryParse(HtmlStr, out HorseNum))
                {
                    Info.HorseNum.Data = HorseNum;
                }
            }

            // 馬名 / リンク
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//span[starts-with(@class, 'HorseName')]");
            if (NodeCollection != null)
            {
                // InnerText is used directly here, so spaces inside the name are kept, while
                // GetInnerStr would remove them.
                HtmlStr = NodeCollection[0].InnerText.Replace("\n", "");
                Info.Horse.Data = HtmlStr;

                // Only direct children are checked, and the first non-empty href wins; a link
                // nested more deeply is not found.
                foreach (HtmlNode child in NodeCollection[0].ChildNodes)
                {
                    HtmlStr = child.GetAttributeValue("href", null);
                    if (HtmlStr != null && HtmlStr != "")
                    {
                        Info.HorseLink.Data = HtmlStr;
                        break;
                    }
                }
            }

            // 年齢 / 性別
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//span[starts-with(@class, 'Age')]");
            // Falls back to a td whose class starts with Barei when no Age span exists.
            if (NodeCollection == null)
            {
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Barei')]");
            }
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);

                // When more than one marker appears, the last test that matches wins. For example
                // "牝4" sets "牝", and the replace below leaves "4", so Age becomes 4.
                if (HtmlStr.Contains("牡")) { Info.Gender.Data = "牡"; }
                if (HtmlStr.Contains("牝")) { Info.Gender.Data = "牝"; }
                if (HtmlStr.Contains("セ")) { Info.Gender.Data = "セ"; }

                // With no gender marker the age is not parsed, even if the cell holds a number.
                if (Info.Gender.Data != "")
                {
                    int Age;
                    if (int.TryParse(HtmlStr.Replace(Info.Gender.Data, ""), out Age))
                    {
                        Info.Age.Data = Age;
                    }
                }
            }

            // 斤量
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Txt_C')]");
            // Takes the first cell whose class starts with Txt_C; the weight value has to be in
            // the first such cell of the row.
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);

                double Weight;
                if (double.TryParse(HtmlStr, out Weight))
                {
                    Info.Weight.Data = Weight;
                }
            }

            // 騎手 / リンク
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//span[starts-with(@class, 'Jockey')]");
            if (NodeCollection == null)
            {
                NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Jockey')]");
            }
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);
                Info.Jockey.Data = HtmlStr;

                // As with the horse name, only the first direct child with an href is used.
                foreach (HtmlNode child in NodeCollection[0].ChildNodes)
                {
                    HtmlStr = child.GetAttributeValue("href", null);
                    if (HtmlStr != null && HtmlStr != "")
                    {
                        Info.JockeyLink.Data = HtmlStr;
                        break;
                    }
                }
            }

            // 厩舎
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Trainer')]");
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);
                Info.Barn.Data = HtmlStr;
            }

            // 馬体重( 増減 ) 
            NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//td[starts-with(@class, 'Weight')]");
            if (NodeCollection != null)
            {
                HtmlStr = GetInnerStr(NodeCollection[0]);

                double HorseWeight;
                double HorseWeightDiff;
                // The return value is ignored here. A cell with no "(" stores 0 for both values,
                // and a good weight with a bad difference stores the weight with a difference of
                // 0.
                GetUmaWeight(HtmlStr, out HorseWeight, out HorseWeightDiff);

                Info.HorseWeight.Data = HorseWeight;
                Info.HorseWeightDiff.Data = HorseWeightDiff;
            }
        }

        /// <summary>
        /// For each horse with a non-empty HorseLink, this fetches that page and rebuilds History
        /// from the rows of the first table inside the second "db_main_deta" div. A horse whose
        /// fetch or parse fails keeps an empty History, because the Clear happens before the
        /// download.
        /// </summary>
        public static void GetHistoryInfo(List<HorseInfo> Info, EventHandler MessageEvent)
        {
            try
            {
                // 引数チェック
                if (Info == null || Info.Count == 0) { return; }

                // プログレス
                Message.SendMessage_Progress(MessageType.Mes_Progress, 10, 1, MessageEvent);


                // 追加処理
                for (int i = 0; i < Info.Count; i++)
                {
                    // プログレス
                    Message.SendMessage_Progress(MessageType.Mes_Progress, Info.Count, i, MessageEvent);

                    if (Info[i].HorseLink == null || Info[i].HorseLink.Data == "") { continue; }
                    Info[i].History.Clear();


                    // ネット情報の取得
                    string HtmlText = GetHtmlText(Info[i].HorseLink.Data);
                    if (HtmlText == "") { continue; }

                    // HTML情報の取得
                    HtmlDocument HtmlDoc = new HtmlDocument();
                    HtmlDoc.LoadHtml(HtmlText);

                    // 範囲指定
                    HtmlNodeCollection NodeCollection = HtmlDoc.DocumentNode.SelectNodes("//div[@class=\"db_main_deta\"]");
                    // Index 1 is used, so at least two matching divs are needed; the first one is
                    // not read.
                    if (NodeCollection == null || NodeCollection.Count < 2) { continue; }

                    for (int j = 0; j < NodeCollection[1].ChildNodes.Count; j++)
                    {
                        HtmlNode childnode = NodeCollection[1].ChildNodes[j];
                        if (childnode.Name != "table") { continue; }

                        List<HtmlNode> ListTr = new List<HtmlNode>();

                        for (int k = 0; k < childnode.ChildNodes.Count; k++)
                        {
                            HtmlNode childnode2 = childnode.ChildNodes[k];
                            // Rows are taken only from an explicit tbody element, and only from
                            // the first one. A table with no tbody gives an empty list, and the
                            // overload then adds nothing.
                            if (childnode2.Name != "tbody") { continue; }

                            for (int l = 0; l < childnode2.ChildNodes.Count; l++)
                            {
                                HtmlNode childnode3 = childnode2.ChildNodes[l];
                                if (childnode3.Name != "tr") { continue; }
                                
                                // リストへ追加
                                ListTr.Add(childnode3);
                            }

                            break;
                        }

                        // 追加処理
                        GetHistoryInfo(Info[i], ListTr);

                        // Only the first table element in the block is processed.
                        break;
                    }
                }
            }
            finally
            {
                // プログレス
                Message.SendMessage_Progress(MessageType.Mes_ProgressEnd, 0, 0, MessageEvent);
            }
        }
        /// <summary>
        /// Each tr in Race becomes one HistoryInfo entry, in list order.
        /// </summary>
        private static void GetHistoryInfo(HorseInfo Info, List<HtmlNode> Race)
        {
            // 引数チェック
            if (Info == null || Race == null || Race.Count == 0)
            {
                return;
            }

            // tr列(レース)での取得
            //   部分一致で指定してない場合は該当の行以外も取得できる
            //   <tr class="HorseList" > ～ </ tr >
            //   <tr style="display:none"> ～ </ tr >
            foreach (HtmlNode child in Race)
            {
                GetHistoryInfo(Info, child);
            }
        }
        /// <summary>
        /// Maps cells to fields by their position among the row's td children. Text nodes and other
        /// non-td children do not count. A row with no td cells still adds an empty HistoryInfo.
        /// </summary>
        private static void GetHistoryInfo(HorseInfo Info, HtmlNode Race)
        {
            if (Info == null || Race == null) { return; }

            // 情報を作成
            HistoryInfo Temp = new HistoryInfo();

            int i = 0;
            for (int j = 0; j < Race.ChildNodes.Count; j++)
            {
                // 列の情報を取得
                HtmlNode td = Race.ChildNodes[j];
                if (td.Name != "td") { continue; }

                // 値を取得
                string str = GetInnerStr(td);
                // Empty cells still move the column index forward, which keeps the fields below
                // aligned with their columns.
                if (str == null || str == "") // 値があるときだけ取得
                {
                    ++i;
                    continue;
                }

                // 数値変換に対応して値を確保
                string[] ss;
                bool blnInt;
                int intTemp;
                // Both parses are done once before the switch, and each case uses the one it
                // needs.
                blnInt = int.TryParse(str, out intTemp);
                bool blnDouble;
                double douTemp;
                blnDouble = double.TryParse(str, out douTemp);
                int intTemp2;
                string str2;
                char[] digitChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
                char[] finishChars = new char[] { ' ', ':', '.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
                char[] positionChars = new char[] { ' ', '-', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
                double douTemp2, douTemp3;
                switch (i)
                {
                    case 0: Temp.H_Date.Data = str; break;

                    // 競馬場取得では数字を削除
                    case 1: str = Utility.RemoveChar(str, digitChars); if (str != "") { Temp.H_Track.Data = str; } break;

                    case 2: Temp.H_Weather.Data = str; break;
                    case 3: if (blnInt) { Temp.H_RaceNum.Data = intTemp; } break;
                    case 4: Temp.H_RaceName.Data = str; break;
                    case 5: break;
                    case 6: if (blnInt) { Temp.H_Starters.Data = intTemp; } break;
                    case 7: if (blnInt) { Temp.H_WakuNum.Data = intTemp; } break;
                    case 8: if (blnInt) { Temp.H_HorseNum.Data = intTemp; } break;
                    case 9: if (blnDouble) { Temp.H_Odds.Data = douTemp; } break;
                    case 10: if (blnInt) { Temp.H_Favorite.Data = intTemp; } break;
                    case 11: if (blnInt) { Temp.H_Result.Data = intTemp; } break;

                    case 12:
                        Temp.H_Jockey.Data = str;
                        foreach (HtmlNode child in td.ChildNodes)
                        {
                            str = child.GetAttributeValue("href", null);
                            if (str != null && str != "")
                            {
                                Temp.H_JockeyLink.Data = str;
                                break;
                            }
                        }
                        break;

                    case 13: if (blnDouble) { Temp.H_Weight.Data = douTemp; } break;

                    // 数字と文字が混ざっているため分割して取得
                    case 14: str2 = Regex.Replace(str, @"[^0-9]", ""); Temp.H_TurfDirt.Data = str.Replace(str2, "");
                        if (int.TryParse(str2, out intTemp2)) { Temp.H_Distance.Data = intTemp2; } break;

                    case 15: Temp.H_Condition.Data = str; break;
                    case 16: break;

                    // 数値[TEXT] 中 15:58 or 16:44 など
                    case 17: if ("" == Utility.RemoveChar(str, finishChars)) { Temp.H_Finish.Data = str; } break;

                    // 着差[小数] または ハナ、ハナハナ、アタマ、クビ など
                    case 18: if (blnDouble) { Temp.H_Margin.Data = douTemp; } break;

                    case 19: break;

                    // 通過[TEXT] -_-_- や 03-02-01-01または、前 など
                    case 20: if ("" == Utility.RemoveChar(str, positionChars)) { str = str.Replace("-", "_"); Temp.H_Position.Data = str; } break;

                    // "35.2-36.1" sets Pace_1 to 35.2 and Pace_2 to 36.1; any other number of '-'
                    // parts is ignored.
                    case 21: ss = str.Split('-'); if (ss != null && ss.Length == 2) { if (double.TryParse(ss[0], out douTemp2)) { Temp.H_Pace_1.Data = douTemp2; } if (double.TryParse(ss[1], out douTemp2)) { Temp.H_Pace_2.Data = douTemp2; } } break;
                    case 22: if (blnDouble) { Temp.H_Pace_3F.Data = douTemp; } break;

                    // 体重は前走との増減
                    case 23: if (GetUmaWeight(str, out douTemp2, out douTemp3)) { Temp.H_HorseWeight.Data = douTemp2; Temp.H_HorseWeightDiff.Data = douTemp3; } break;

                    // 対戦型画面などに使用しているが、ここでは使わず
                    case 24: break;
                    // 短評エリア
                    case 25: break;
                    // 以下はアイコンのため名称入手したいデータではないのでスキップ
                    case 26: break;
                    case 27: break;
                }

                // 配列カウント
                ++i;
            }

            // 列に情報を追加
            Info.History.Add(Temp);
        }
        /// <summary>
        /// Splits "480(+4)" at "(" into "480" and "+4)", drops the ")" and parses 480 and 4. It
        /// returns false when there is not exactly one "(" or when either part fails to parse. A
        /// leading '+' or '-' is accepted as a sign.
        /// </summary>
        private static bool GetUmaWeight(string Str, out double Weight, out double WeightDiff)
        {
            Weight = 0.0;
            WeightDiff = 0.0;

            string[] ss = Str.Split('(');
            if (ss == null || ss.Length != 2)
            {
                return false;
            }

            ss[1] = ss[1].Replace(")", "");

            if (!double.TryParse(ss[0], out Weight))
            {
                return false;
            }
            if (!double.TryParse(ss[1], out WeightDiff))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Flattens a node's text by removing '\n' and ' ' characters; other whitespace is kept. A
        /// null node gives "", which the callers treat as not found.
        /// </summary>
        private static string GetInnerStr(HtmlNode Node)
        {
            if (Node == null)
            {
                return "";
            }

            string HtmlStr = Node.InnerText;
            HtmlStr = HtmlStr.Replace("\n", "");
            HtmlStr = HtmlStr.Replace(" ", "");

            return HtmlStr;
        }
    }
}
