using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class CjglsParser : IParser
    {
        /// <summary>
        /// Returns null when the start marker or the closing table is missing, and an empty array
        /// when the block holds no matching rows. A row whose cells are missing makes Substring or
        /// DateTime.Parse throw, and the exception leaves this method.
        /// </summary>
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<td width=\"80\" height=\"30\"> <div align=\"center\"><font color=\"3D3D3D\"><strong>담당자</strong></font></div></td>";

            int beginIdx = content.IndexOf(startStr);
            if (beginIdx == -1)
                return null;

            // The block ends at the first closing table tag after the marker, so rows of any
            // nested table after it are cut off.
            int endIdx = content.IndexOf("</table>", beginIdx);
            if (endIdx == -1)
                return null;

            string result = content.Substring(beginIdx, endIdx - beginIdx);

            int trBeginIdx = 0;
            int trEndIdx = 0;
            while (true)
            {
                string trBeginTag = "<tr height=22 bgcolor=#F6F6F6>";
                // Each search starts at the previous row's end, so rows are taken in page order
                // and none is read twice.
                trBeginIdx = result.IndexOf(trBeginTag, trEndIdx);
                if (trBeginIdx == -1)
                    break;

                trEndIdx = result.IndexOf("</tr>", trBeginIdx);
                if (trEndIdx == -1)
                    break;

                string item = result.Substring(trBeginIdx + trBeginTag.Length, 
                    (trEndIdx) - (trBeginIdx + trBeginTag.Length));

                string beginTag1 = "<td align=center>";
                string beginTag2 = "<td align=center>";
                string beginTag3 = "<td align=center>";
                string beginTag4 = "<td align=center>";
                string endTag = "</td>";

                // The four cell tags are identical, so each search must start from the previous
                // cell's end; searching from the start of the row would find the first cell every
                // time.
                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin2Idx = item.IndexOf(beginTag2, end1Idx);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin3Idx = item.IndexOf(beginTag3, end2Idx);
                int end3Idx = item.IndexOf(endTag, begin3Idx);
                int begin4Idx = item.IndexOf(beginTag4, end3Idx);
                int end4Idx = item.IndexOf(endTag, begin4Idx);

                // The first two cells are joined with a space so DateTime.Parse sees one
                // date-and-time string, read with the current culture.
                string timeBuffer = item.Substring(begin1Idx + beginTag1.Length,
                    end1Idx - begin1Idx - beginTag1.Length).Trim()
                    + " " + item.Substring(begin2Idx + beginTag2.Length,
                    end2Idx - begin2Idx - beginTag2.Length).Trim();
                string terminalBuffer = item.Substring(begin3Idx + beginTag3.Length,
                    end3Idx - begin3Idx - beginTag3.Length).Trim().Replace("</a>", "");
                string stateBuffer = item.Substring(begin4Idx + beginTag4.Length,
                    end4Idx - begin4Idx -beginTag4.Length).Trim();

                // Removes everything up to the first '>', which is the opening tag left before the
                // terminal text. Replace removes every copy of that prefix. If the cell has no
                // '>', the prefix is empty and Replace throws ArgumentException.
                terminalBuffer = terminalBuffer.Replace(terminalBuffer.Substring(0, terminalBuffer.IndexOf(">") + 1), "");

                pathItems.Add(new PathItem()
                    {
                        Terminal = terminalBuffer,
                        State = CourierStateChanger.StateChange(stateBuffer),
                        ArrivalTime = DateTime.Parse(timeBuffer),
                    });
            }

            // Reversing makes this parser return rows in the opposite of page order, while the
            // other parsers keep page order.
            pathItems.Reverse();

            return pathItems.ToArray();
        }
    }
}
