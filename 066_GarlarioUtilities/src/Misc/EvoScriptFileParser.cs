/*
 * Holds a script text and cuts it into lines, and into sections headed by lines of the form --{
 * NAME }--. GetLinesOfNamedSection splits the content through GetLines, finds the header and
 * returns its lines up to the next header. GetGridSiteFromLabwareName reads the CFG section that
 * way and walks its 998; lines to turn a labware name into a grid and site number. The content is
 * fixed at construction and nothing else is stored, so the calls can come in any order.
 */
using System;
using System.Text.RegularExpressions;

using Garlario.LoggerWrapper;

namespace Garlario.Utilities.Misc
{
    #region class EvoScriptFileParser

    public class EvoScriptFileParser
    {
        public static readonly string SECTION_START = "--{";
        public static readonly string SECTION_END = "}--";

        private string _content = "";
        public string Content
        {
            get
            {
                return _content;
            }
        }

        public EvoScriptFileParser(string fileContentStr)
        {
            _content = fileContentStr;
        }

        public string[] GetLines()
        {
            // Environment.NewLine is folded to \n first, so on Windows the \r\n line ends leave no
            // \r on the pieces; text that ends in a newline yields an empty last element.
            return _content.Replace(Environment.NewLine, "\n").Split("\n".ToCharArray());
        }

        /// <param name="labwareName">e.g. "R01_P1"</param>
        /// <returns>true if found</returns>
        public bool GetGridSiteFromLabwareName(string labwareName, out uint grid, out uint site)
        {
            bool retVal = false;

            grid = 0;
            site = 0;

            // Element 0 of the returned section is the header line itself; null means there is no
            // CFG section.
            string[] sectionLines = GetLinesOfNamedSection("--{ CFG }--");
            if (sectionLines == null || sectionLines.GetLength(0) < 5)
            {
                return false;
            }

            int index = 4;  // first 4 lines only informational
            uint nGridCount = 0;
            uint nSiteCount = 0;

            // Only lines starting with 998; count. When 998; is followed by a digit, the line
            // opens a new grid and gives its site count in field 1; any other 998; line lists site
            // labware in fields 1 to 3. The grid number is the count of grid lines seen so far, so
            // it starts at 1.
            do
            {
                string curLine = sectionLines[index++];
                if (curLine.StartsWith("998;"))
                {
                    Match m = Regex.Match(curLine, "^998;\\d{1}.*");
                    if (m.Success)
                    {
                        nGridCount++;

                        // new grid found -> parse grid
                        string[] tmp = curLine.Split(";".ToCharArray());
                        // no check for well formed line here
                        string strSiteCount = tmp[1];
                        nSiteCount = Convert.ToUInt32(strSiteCount);

                        continue;   // otherwise we land in the else branch
                    }
                    else
                    {
                        // no new grid -> parse site
                        string[] tmp = curLine.Split(";".ToCharArray());

                        if (tmp[1].Equals(labwareName))
                        {
                            site = 1;
                            grid = nGridCount;
                            retVal = true;
                            break;
                        }
                        else if (2 <= nSiteCount && tmp[2].Equals(labwareName))
                        {
                            site = 2;
                            grid = nGridCount;
                            retVal = true;
                            break;
                        }
                        else if (3 <= nSiteCount && tmp[3].Equals(labwareName))
                        {
                            site = 3;
                            grid = nGridCount;
                            retVal = true;
                            break;
                        }
                        else
                        {
                            // this grid doesn't contain labware name - keep searching
                            nSiteCount = 0;
                            // Once the count is reset, later site lines of the same grid are
                            // compared only on field 1, until the next grid line sets the count
                            // again.
                            continue;
                        }
                    }
                }
            }
            while (nGridCount < 65 && index < sectionLines.Length);

            // The loop stops at the end of the section or once 65 grid lines are counted, so sites
            // after the 65th grid line are not searched; grid and site stay 0 when false is
            // returned.
            return retVal;
        }

        public string[] GetLinesOfNamedSection(string completeSectionPattern)
        {
            if (completeSectionPattern == null)
            {
                throw new ArgumentNullException("GetLinesOfNamedSection(): parameter completeSectionPattern must NOT be null!");
            }
            // Both markers are required. The header is then compared against trimmed file lines,
            // so spaces around it in the file are allowed.
            if (!(completeSectionPattern.StartsWith(SECTION_START) && completeSectionPattern.EndsWith(SECTION_END)))
            {
                throw new ArgumentException("GetLinesOfNamedSection(): invalid value '" + completeSectionPattern + "' for parameter completeSectionPattern");
            }

            string[] allLines = GetLines();
            string[] sectionLines = null;

            long startLineLineNr = -1;
            long endLineLineNr = -1;

            // find the section to copy out
            for (long i = 0; i < allLines.GetLength(0); i++)
            {
                // If the same header repeats before any other header, the start moves to the later
                // copy.
                if (allLines[i].Trim().Equals(completeSectionPattern))
                {
                    startLineLineNr = i;
                }
                else if (startLineLineNr >= 0 
                    && (allLines[i].StartsWith(EvoScriptFileParser.SECTION_START) && allLines[i].EndsWith(EvoScriptFileParser.SECTION_END)))
                {
                    // we're in the next section now -> where to go from here?
                    endLineLineNr = i - 1;
                    // Headers before the wanted section are ignored because startLineLineNr is
                    // still -1. The following header is matched on the untrimmed line, so an
                    // indented header does not end the section.
                    break;
                }
            }
            // if endLineLineNr hasn't been set yet, put it to the end of the all lines...
            if (endLineLineNr < 0)
            {
                // With no following header, the section runs to the last line.
                endLineLineNr = allLines.GetLength(0) - 1;
            }

            // now cut out!
            if (startLineLineNr >= 0 && endLineLineNr >= startLineLineNr)
            {
                sectionLines = new string[endLineLineNr - startLineLineNr + 1];

                for (long i = startLineLineNr; i <= endLineLineNr; i++)
                {
                    long j = (i - startLineLineNr);
                    sectionLines[j] = allLines[i];
                }
            }

            // Stays null when the header is not found.
            return sectionLines;
        }
    }

    #endregion
}
