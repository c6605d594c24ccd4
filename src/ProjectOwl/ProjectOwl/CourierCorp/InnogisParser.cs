using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class InnogisParser : IParser
    {
        /// <summary>
        /// Returns null when the table or its closing tag is missing. Only rows with height 30 are
        /// read, which leaves out rows styled differently, such as a header.
        /// </summary>
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<table border=\"0\" width=\"600\" id=\"hor-minimalist-x\" style=\"margin-left:0px;\">";

            int beginIdx = content.IndexOf(startStr);

            if (beginIdx == -1)
                return null;

            // The block ends at the first closing table tag after the start, so this table must
            // not contain a nested table.
            int endIdx = content.IndexOf("</table>", beginIdx);

            if (endIdx == -1)
                return null;

            string result = content.Substring(beginIdx, endIdx - beginIdx);
            int trBeginIdx = 0;
            int trEndIdx = 0;
            while(true)
            {
                string trBeginTag = "<tr height=\"30\">";
                trBeginIdx = result.IndexOf(trBeginTag, trEndIdx);
                if (trBeginIdx == -1)
                    break;

                trEndIdx = result.IndexOf("</tr>", trBeginIdx);
                if (trEndIdx == -1)
                    break;

                string item = result.Substring(trBeginIdx + trBeginTag.Length,
                    trEndIdx - trBeginIdx - trBeginTag.Length);

                string beginTag1 = "<td width=\"120\">";
                // The terminal tag includes the inline HTML comment and its single space, so both
                // must match the page exactly.
                string beginTag2 = "<td width=\"180\"> <!-- 처리점소 -->";
                string beginTag3 = "<td width=\"70\">";
                string endTag = "</td>";

                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin2Idx = item.IndexOf(beginTag2);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin3Idx = item.IndexOf(beginTag3);
                int end3Idx = item.IndexOf(endTag, begin3Idx);

                // Each cell is found by its width from the start of the row, so the three widths
                // must differ.
                string time = item.Substring(begin1Idx + beginTag1.Length, end1Idx - begin1Idx - beginTag1.Length).Trim();
                string terminal = item.Substring(begin2Idx + beginTag2.Length, end2Idx - begin2Idx - beginTag2.Length).Trim();
                string state = item.Substring(begin3Idx + beginTag3.Length, end3Idx - begin3Idx - beginTag3.Length).Trim();

                pathItems.Add(new PathItem()
                    {
                        Terminal = terminal,
                        State = CourierStateChanger.StateChange(state),
                        ArrivalTime = DateTime.Parse(time)
                    });
            }

            return pathItems.ToArray();
        }
    }
}
