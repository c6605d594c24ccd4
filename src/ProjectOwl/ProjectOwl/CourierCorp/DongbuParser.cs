/*
 * Reads tracking history rows from another courier's HTML page, bounded by a pair of start and end
 * HTML comments. Each <tr> after the first becomes a PathItem. Its time is joined from two cells,
 * its terminal and status come from two cells that share one tag, and its status is mapped by
 * CourierStateChanger.StateChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class DongbuParser : IParser
    {
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<!--   테이블 #02 시작   -->";

            int beginIdx = content.IndexOf(startStr);

            // Missing either comment marker gives null, while a marked section with no rows gives
            // an empty array.
            if (beginIdx == -1)
                return null;

            int endIdx = content.IndexOf("<!--   테이블 #02 끝  -->", beginIdx);

            if (endIdx == -1)
                return null;

            string result = content.Substring(beginIdx, endIdx - beginIdx);

            int trBeginIdx = 0;
            int trEndIdx = 0;
            bool isFirst = true;
            while (true)
            {
                string trBeginTag = "<tr>";
                trBeginIdx = result.IndexOf(trBeginTag, trEndIdx);
                if (trBeginIdx == -1)
                    break;

                trEndIdx = result.IndexOf("</tr>", trBeginIdx);
                if (trEndIdx == -1 )
                    break;

                // The first complete row is the header and is skipped. Its end position still
                // moves the next search forward, so the header is not picked up again.
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }

                string item = result.Substring(trBeginIdx + trBeginTag.Length,
                    trEndIdx - trBeginIdx - trBeginTag.Length);

                string beginTag1 = "<td class=\"Table0202 TxtTahoma\" align=\"center\">";
                string beginTag2 = "<td class=\"Table020203 TxtTahoma\" align=\"center\">";
                string beginTag3 = "<td class=\"Table020202\">";
                string beginTag4 = "<td class=\"Table020202\">";
                string endTag = "</td>";

                // The terminal text is cut at the span that follows it rather than at </td>, so
                // whatever sits inside that span stays out of the terminal name.
                string endTag2 = "<span class=\"TxtTahoma\">";

                // If a row lacks any of these cells, IndexOf returns -1 and the next lookup or
                // Substring throws out of Parse.
                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin2Idx = item.IndexOf(beginTag2);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin3Idx = item.IndexOf(beginTag3);
                int end3Idx = item.IndexOf(endTag2, begin3Idx);
                // The terminal and status cells use the same opening tag. Searching from the
                // terminal's end finds the second cell; searching from the start would return the
                // terminal cell again.
                int begin4Idx = item.IndexOf(beginTag4, end3Idx);
                int end4Idx = item.IndexOf(endTag, begin4Idx);

                // The date cell and the time-of-day cell are joined with one space, so
                // DateTime.Parse receives them as a single string and reads it with the current
                // culture.
                string timeBuffer = item.Substring(begin1Idx + beginTag1.Length,
                    end1Idx - begin1Idx - beginTag1.Length).Trim()
                    + " " + item.Substring(begin2Idx + beginTag2.Length,
                    end2Idx - begin2Idx - beginTag2.Length).Trim();
                string terminalBuffer = item.Substring(begin3Idx + beginTag3.Length,
                    end3Idx - begin3Idx - beginTag3.Length).Trim();
                string stateBuffer = item.Substring(begin4Idx + beginTag4.Length,
                    end4Idx - begin4Idx - beginTag4.Length).Trim();

                pathItems.Add(new PathItem() 
                    { 
                        Terminal = terminalBuffer,
                        State = CourierStateChanger.StateChange(stateBuffer),
                        ArrivalTime = DateTime.Parse(timeBuffer)
                    });
            }

            return pathItems.ToArray();
        }
    }
}
