using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class KgbParser : IParser
    {
        /// <summary>
        /// Returns null when the 673-wide table or the 679-wide table after it is missing. Entries
        /// are nested 650-wide tables, each ending at its first closing table tag.
        /// </summary>
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"673\">";

            int beginIdx = content.IndexOf(startStr);

            if (beginIdx == -1)
                return null;

            // 총 돈 금액을 표기한 테이블 태그는 넘어가기 위해서 다음 테이블부터 읽음.
            int endIdx = content.IndexOf("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"679\">", beginIdx);

            if (endIdx == -1)
                return null;

            string result = content.Substring(beginIdx, endIdx - beginIdx);

            int trBeginIdx = 0;
            int trEndIdx = 0;
            while (true)
            {
                // Entries are matched by their full opening tag, including the inline style, so
                // any change in attributes or spacing makes the row list empty.
                string trBeginTag = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"650\" style=\"padding:2pt;\">";
                trBeginIdx = result.IndexOf(trBeginTag, trEndIdx);

                if (trBeginIdx == -1)
                    break;

                trEndIdx = result.IndexOf("</table>", trBeginIdx);
                if (trEndIdx == -1)
                    break;

                string item = result.Substring(trBeginIdx + trBeginTag.Length, 
                    trEndIdx - trBeginIdx - trBeginTag.Length);

                string beginTag1 = "<td width=\"172\" height=\"30\">";
                string beginTag2 = "<td width=\"110\" align=\"center\" height=\"30\">";
                string beginTag3 = "<td width=\"368\" height=\"30\" style=\"line-height:12pt;\">";

                string endTag = "</td>";

                // Each cell is searched from the start of the entry, so the order of these lookups
                // does not matter.
                int begin2Idx = item.IndexOf(beginTag2);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin3Idx = item.IndexOf(beginTag3);
                int end3Idx = item.IndexOf(endTag, begin3Idx);

                string timeBuffer = item.Substring(begin1Idx + beginTag1.Length,
                    end1Idx - begin1Idx - beginTag1.Length).Trim();

                string terminalBuffer = item.Substring(begin2Idx + beginTag2.Length, 
                    end2Idx - begin2Idx - beginTag2.Length).Trim();

                // Line breaks become newlines before mapping. StateChange only checks for
                // substrings, so the newlines do not change the result.
                string stateBuffer = item.Substring(begin3Idx + beginTag3.Length, 
                    end3Idx - begin3Idx - beginTag3.Length).Trim().Replace("<br>", "\n");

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
