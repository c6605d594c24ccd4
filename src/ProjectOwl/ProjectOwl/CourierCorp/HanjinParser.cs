using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class HanjinParser : IParser
    {
        /// <summary>
        /// Returns null when either comment marker is missing. The first row of the table is the
        /// header and is skipped.
        /// </summary>
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            const string startString = "<!--배송 현황 table -->";

            int startIndex = content.IndexOf(startString);

            if (startIndex == -1)
                return null;

            int endIndex = content.IndexOf("<!-- //배송 현황 table -->", startIndex);

            if (endIndex == -1)
                return null;

            string result = content.Substring(startIndex, endIndex - startIndex);

            int trBeginIndex = 0;
            int trEndIndex = 0;

            bool isFirst = true;

            while (true)
            {
                string trBeginTagStr = "<tr>";
                trBeginIndex = result.IndexOf(trBeginTagStr, trEndIndex);
                if (trBeginIndex == -1)
                    break;

                trEndIndex = result.IndexOf("</tr>", trBeginIndex);
                if (trEndIndex == -1)
                    break;

                // The header row is recognised only by position, so any row added above the data
                // rows would be read as data.
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }

                string item = result.Substring(trBeginIndex + trBeginTagStr.Length,
                    trEndIndex - trBeginIndex - trBeginTagStr.Length);

                // The first two tags are an open "<td" without attributes, so the cell's attribute
                // text and bold tag end up in the buffer and are stripped below.
                string beginTagStr1 = "<td";
                string beginTagStr2 = "<td";
                string beginTagStr3 = "<td>";
                string beginTagStr4 = "<div align=\"left\">";
                string endTagStr = "</td>";
                string endTagStr2 = "</div>";

                int beginIndex1 = item.IndexOf(beginTagStr1);
                // A missing cell stops the whole loop instead of skipping the row, so rows already
                // read are returned and later rows are dropped.
                if (beginIndex1 == -1) break;
                int endIndex1 = item.IndexOf(endTagStr, beginIndex1);
                if (endIndex1 == -1) break;

                int beginIndex2 = item.IndexOf(beginTagStr2, endIndex1);
                if (beginIndex2 == -1) break;
                int endIndex2 = item.IndexOf(endTagStr, beginIndex2);
                if (endIndex2 == -1) break;

                int beginIndex3 = item.IndexOf(beginTagStr3, endIndex2);
                if (beginIndex3 == -1) break;
                int endIndex3 = item.IndexOf(endTagStr, beginIndex3);
                if (endIndex3 == -1) break;

                int beginIndex4 = item.IndexOf(beginTagStr4, endIndex3);
                if (beginIndex4 == -1) break;
                int endIndex4 = item.IndexOf(endTagStr2, beginIndex4);
                if (endIndex4 == -1) break;

                string timeBuffer = item.Substring(beginIndex1 + beginTagStr1.Length, endIndex1 - beginIndex1 - beginTagStr1.Length);
                string timeOfDayBuffer = item.Substring(beginIndex2 + beginTagStr2.Length, endIndex2 - beginIndex2 - beginTagStr2.Length);

                // Only this exact attribute text is stripped. A cell with other attributes keeps
                // them, and the leftover '>' is removed just before parsing.
                timeBuffer = timeBuffer.Replace("rowspan=\"2\" class=\"bb\"><b>", "");
                timeOfDayBuffer = timeOfDayBuffer.Replace("rowspan=\"2\" class=\"bb\"><b>", "");
                timeBuffer = timeBuffer.Replace("</b>", "");
                timeOfDayBuffer = timeOfDayBuffer.Replace("</b>", "");

                timeBuffer = timeBuffer.Trim() + " " + timeOfDayBuffer.Trim();
                string terminalBuffer = item.Substring(beginIndex3 + beginTagStr3.Length, endIndex3 - beginIndex3 - beginTagStr3.Length).Trim();
                // The state ends at the closing div, not the cell, and its strong tags are removed
                // before mapping.
                string stateBuffer = item.Substring(beginIndex4 + beginTagStr4.Length, endIndex4 - beginIndex4 - beginTagStr4.Length)
                        .Trim().Replace("<strong>", "").Replace("</strong>", "");

                // The '>' left over from the bare "<td" match is removed here, so DateTime.Parse
                // sees only the date and time.
                pathItems.Add(new PathItem()
                    {
                        Terminal = terminalBuffer,
                        State = CourierStateChanger.StateChange(stateBuffer),
                        ArrivalTime = DateTime.Parse(timeBuffer.Replace(">",""))
                    });
            }

            return pathItems.ToArray();
        }
    }
}
