using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOwl.CourierCorp
{
    public class LogenParser : IParser
    {
        /// <summary>
        /// Returns null when the trace grid or its closing tag is missing. The first row of the
        /// grid is the header and is skipped.
        /// </summary>
        public PathItem[] Parse(string content)
        {
            List<PathItem> pathItems = new List<PathItem>();

            string startStr = "<table cellspacing=\"0\" rules=\"all\" border=\"1\" id=\"gridTrace\" width=\"470\">";

            int beginIdx = content.IndexOf(startStr);

            if (beginIdx == -1)
                return null;

            int endIdx = content.IndexOf("</table>", beginIdx);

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
                if (trEndIdx == -1)
                    break;

                // The header row is skipped only after its closing tag is found, so the next row
                // search starts past it.
                if (isFirst)
                {
                    isFirst = false;
                    continue;
                }

                string item = result.Substring(trBeginIdx + trBeginTag.Length, 
                    trEndIdx - trBeginIdx - trBeginTag.Length);

                string beginTag1 = "<td align=\"center\" width=\"110\">";
                string beginTag2 = "<td align=\"center\" width=\"90\">";
                string beginTag3 = "<td align=\"center\" width=\"80\">";
                string endTag = "</td>";

                int begin1Idx = item.IndexOf(beginTag1);
                int end1Idx = item.IndexOf(endTag, begin1Idx);
                int begin2Idx = item.IndexOf(beginTag2);
                int end2Idx = item.IndexOf(endTag, begin2Idx);
                int begin3Idx = item.IndexOf(beginTag3);
                int end3Idx = item.IndexOf(endTag, begin3Idx);

                // Trim runs before the font tags are removed, so whitespace inside those tags
                // stays. DateTime.Parse accepts surrounding whitespace, but terminal and state
                // keep it.
                string time = item.Substring(begin1Idx + beginTag1.Length,
                    end1Idx - begin1Idx - beginTag1.Length).Trim();
                time = time.Replace("<font size=\"2\">", "");
                time = time.Replace("</font>", "");
                string terminal = item.Substring(begin2Idx + beginTag2.Length,
                    end2Idx - begin2Idx - beginTag2.Length).Trim();
                terminal = terminal.Replace("<font size=\"2\">", "");
                terminal = terminal.Replace("</font>", "");
                string state = item.Substring(begin3Idx + beginTag3.Length,
                    end3Idx - begin3Idx - beginTag3.Length).Trim();
                state = state.Replace("<font size=\"2\">", "");
                state = state.Replace("</font>", "");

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
