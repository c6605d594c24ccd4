/*
 * Pulls the tracking history out of one courier's HTML result page using plain string searches.
 * Parse cuts out the text between a start image tag and a closing divider cell. It then walks each
 * fixed-width table inside that text and takes three cells per table: time, terminal and status.
 * The status text goes through CourierStateChanger.StateChange, the time through DateTime.Parse,
 * and each table becomes one PathItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class DaehanParser : IParser
    {
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<img src=\"/images/trusbran/gmarket/tit2.gif\" width=\"115\" height=\"20\">";

            int beginIdx = content.IndexOf(startStr);

            // A page missing either marker gives null, while a section that is found but holds no
            // tables gives an empty array.
            if (beginIdx == -1)
                return null;

            int endIdx = content.IndexOf("<td height=\"1\" bgcolor=\"D1D1D1\"></td>", beginIdx);

            if (endIdx == -1)
                return null;

            string result = content.Substring(beginIdx, endIdx - beginIdx);

            int trBeginIdx = 0;
            int trEndIdx = 0;
            while (true)
            {
                string trBeginTag = "<table width=\"642\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
                // Each search starts at the previous </table> position, so tables are read in
                // order and none is read twice. The loop ends at the first missing open or close
                // tag.
                trBeginIdx = result.IndexOf(trBeginTag, trEndIdx);
                if (trBeginIdx == -1)
                    break;

                trEndIdx = result.IndexOf("</table>", trBeginIdx);
                if (trEndIdx == -1)
                    break;

                // The slice leaves out the opening tag. With the tag at 10, a tag length of 5 and
                // </table> at 40, it takes 25 characters, from 15 to 39.
                string item = result.Substring(trBeginIdx + trBeginTag.Length,
                    trEndIdx - trBeginIdx - trBeginTag.Length);

                string beginTag1 = "<td align=\"center\" width=\"155\"  height=\"26\"><font color=\"555555\">";
                string beginTag2 = "<td align=\"center\" width=\"145\"><font color=\"555555\">";
                string beginTag3 = "<td align=\"center\" width=\"175\"><font color=\"555555\">";
                string endTag = "&nbsp;</font></td>";

                // If a table lacks one of the three cells, IndexOf returns -1 and the next lookup
                // or Substring throws, and the exception leaves Parse.
                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin2Idx = item.IndexOf(beginTag2);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin3Idx = item.IndexOf(beginTag3);
                int end3Idx = item.IndexOf(endTag, begin3Idx);

                string timeBuffer = item.Substring(begin1Idx + beginTag1.Length,
                   end1Idx - begin1Idx - beginTag1.Length).Trim();
                string terminalBuffer = item.Substring(begin2Idx + beginTag2.Length,
                    end2Idx - begin2Idx - beginTag2.Length).Trim();
                string stateBuffer = item.Substring(begin3Idx + beginTag3.Length,
                    end3Idx - begin3Idx - beginTag3.Length).Trim();

                // DateTime.Parse reads the time with the current culture, so a time string it
                // cannot read also throws out of Parse.
                pathItems.Add(new PathItem()
                {
                    Terminal = terminalBuffer,
                    State = CourierStateChanger.StateChange(stateBuffer),
                    ArrivalTime = DateTime.Parse(timeBuffer),
                });
            }

            return pathItems.ToArray();
        }
    }
}
