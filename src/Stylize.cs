/*
 * Builds a fixed-width text report line by line. The current line lives in _String: PrintCol
 * stores it in _Strings and starts a new line of PageWidth spaces, while Col overwrites characters
 * of the current line from a 1-based position. PrintHeader and Header also keep a header line in
 * _Header, and earlier header lines collect in _Headers. SetPageHeader inserts those header lines
 * into _Strings every PageLength - 1 lines. Text adds the unfinished line and a page end to a copy
 * of the output and joins the lines with CRLF.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Windows.Forms;

namespace BRARARIO.Common
{
    public class Stylize
    {
        private System.Text.StringBuilder _Header;
        private System.Text.StringBuilder _String;
        private System.Collections.ArrayList _Headers = new System.Collections.ArrayList();
        private System.Collections.ArrayList _Strings = new System.Collections.ArrayList();
        private int _PageLen;
        private int _PageCnt;
        private int _PageWidth;
        public string Text
        {
            get
            {
                // Finishes a copy of the lines, so reading Text again gives the same text.
                System.Collections.ArrayList savedStrings = (System.Collections.ArrayList)_Strings.Clone();
                FinishStyle();
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                for (int i = 0; i < _Strings.Count; i++)
                {
                    // The trailing spaces left by the padding are trimmed from each line.
                    text.Append(_Strings[i].ToString().TrimEnd(' ') + "\r\n");
                }
                _Strings = savedStrings;
                return text.ToString();
            }
        }
        public int PageWidth
        {
            set { _PageWidth = value; }
            get { return _PageWidth; }
        }
        public int PageLength
        {
            set { _PageLen = value; }
            get { return _PageLen; }
        }
        public int PageCount
        {
            set { _PageCnt = value; }
            get { return _PageCnt; }
        }

        public Stylize(int PageWidth)
        {
            _PageCnt = 1;
            _PageWidth = PageWidth;
            _Header = new System.Text.StringBuilder(PageWidth);
            _String = new System.Text.StringBuilder(PageWidth);
        }

        private void SetSkipPage()
        {
            // Because this branch needs Count to be 0, cnt is 0 and the loop adds PageLength
            // filler lines. In every other case a single line holding character code 12 is added.
            if (PageLength > 0 && _Strings.Count == 0)
            {
                int i1;
                int iCnt = _Strings.Count;
                int cnt = iCnt % PageLength;
                for (i1 = 1; i1 <= PageLength - cnt; i1++)
                {
                    _Strings.Add(" " + Convert.ToChar(10) + Convert.ToChar(13));
                }
            }
            else
            {
                _Strings.Add(Convert.ToChar(12).ToString());
            }
        }

        private void FinishStyle()
        {
            // Padded lines have non-zero length, so any line started by PrintCol is kept even when
            // it is blank.
            if (GetLength(_String.ToString()) > 0)
                _Strings.Add(_String.ToString());
            SetSkipPage();
        }

        public void Header(int Pos, string S)
        {
            Col(Pos, S);
            int Len = S.Length;
            // Clips the header to the page: with PageWidth 80 and Pos 75, six characters fit, at
            // positions 75 to 80.
            if (Len > PageWidth - Pos + 1) Len = PageWidth - Pos + 1;
            // _Header has length 0 until PrintHeader pads it, and this loop has no catch, so
            // calling Header before PrintHeader throws ArgumentOutOfRangeException.
            for (int i = 0; i < Len; i++)
                _Header[Pos + i - 1] = S[i];
        }

        public void PrintHeader(int Pos, string S)
        {
            PrintCol(Pos, S);
            string sSP = string.Empty;
            // This stores the previous header line, not the new one; the first call stores the
            // empty starting buffer.
            if (GetLength(S.ToString()) > 0)
                _Headers.Add(_Header.ToString());
            _Header.Remove(0, _Header.Length);
            _Header.Append(sSP.PadRight(PageWidth, ' '));
            // Header writes S into the current line again through Col, at the same place PrintCol
            // already put it.
            Header(Pos, S);
        }

        public int GetLength(string S)
        {
            // Counts bytes under Encoding.Default, so a character that takes two bytes there
            // counts as two columns.
            byte[] len = Encoding.Default.GetBytes(S);
            return len.Length;
        }

        public void Col(int Pos, string S)
        {
            int Deta = GetLength(_String.ToString().Trim());
            int Len = GetLength(S.ToString());
            for (int i = 0; i < S.Length; i++)
            {
                try
                {
                    // Writes by character index, one slot per character whatever its byte width.
                    // Positions past the end of the line throw, and the empty catch skips them, so
                    // text beyond PageWidth is cut off and Col before the first PrintCol writes
                    // nothing.
                    _String[Pos + i - 1] = S[i];
                }
                catch{}
            }
        }

        public void Col2(int Pos, string S, int Forward)
        {
            Col(Pos, S);
        }

        public void PrintCol(int Pos, string S)
        {
            string sSP = string.Empty;
            int Len = GetLength(_String.ToString());
            int l = _String.Length;

            // Only a line with content is stored, so the first call stores nothing because the
            // buffer starts empty.
            if (Len > 0)
                _Strings.Add(_String.ToString());
            _String.Remove(0, l);
            _String.Append(sSP.PadRight(PageWidth, ' '));
            Col(Pos, S);
        }

        public void PrintNewLine()
        {
            // Stores the current line and starts a new blank one with a space in column 1.
            PrintCol(1, " ");
        }

        public void PrintTxt(Int16 Pos, string S)
        {
            // PageW is the room to the right of Pos; Pos must be below PageWidth for PageW to be
            // positive.
            int PageW = PageWidth - Pos;
            string S1 = "";
            int i, j, k;
            ArrayList sArr = new ArrayList();
            string LFCR = Convert.ToChar(10).ToString() + Convert.ToChar(13).ToString();
            char[] LFs = LFCR.ToCharArray();
            try
            {
                // Splitting on LF and CR separately turns each CRLF into an empty entry, which the
                // length checks below skip, so blank source lines are dropped.
                string[] sourceLines = S.Split(LFs);
                for (i = 0; i < sourceLines.Length; i++)
                {
                    if (GetLength(sourceLines[i]) > 0 && GetLength(sourceLines[i]) <= PageW)
                    {
                        sArr.Add(sourceLines[i]);
                    }
                    else if (GetLength(sourceLines[i]) > PageW)
                    {
                        S1 = sourceLines[i];
                        while (GetLength(S1.ToString()) > PageW)
                        {
                            // Cuts at the most characters whose GetLength fits in PageW columns,
                            // and at least one, so a double-byte character in a one-column field
                            // makes a line of its own.
                            j = Math.Min(PageW, S1.Length);
                            while (j > 1 && GetLength(S1.Substring(0, j)) > PageW) j--;
                            sArr.Add(S1.Substring(0, j));
                            S1 = S1.Substring(j, S1.Length - j);
                        }
                        sArr.Add(S1.Substring(0, S1.Length));
                    }
                }
                for (i = 0; i < sArr.Count; i++)
                {
                    String S2 = sArr[i].ToString();
                    // Both operands are int, so c is an integer quotient; pieces are already at
                    // most PageW wide, so c is normally 0 and each piece takes one PrintCol line
                    // at Pos.
                    double c = (S2.Length - 1) / PageW;
                    double w = Math.Round(c, 0);
                    for (j = 0; j <= w; j++)
                    {
                        k = j * PageW;
                        PrintCol(Pos, S2.Substring(k, S2.Length - k));
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Text does not call this method, so header lines appear in the output only if it is
        /// called before Text is read.
        /// </summary>
        public void SetPageHeader()
        {
            // Drops the first stored header, which may be empty because PrintHeader stores the
            // previous header line; there is none when no header was printed.
            if (_Headers.Count > 0)
                _Headers.RemoveAt(0);
            // Adds the current header line when it has text.
            if (GetLength(_Header.ToString().Trim()) > 0)
                _Headers.Add(_Header.ToString());
            if (_Headers.Count > 0 && PageLength > 0)
            {
                int i, j;
                int PageL = PageLength - 1;
                // Example: with PageLength 5 (PageL 4), one header line and 12 body lines, the
                // header is inserted at index 5 and then at index 10, because j adds one for each
                // earlier insertion.
                for (i = PageL; i < _Strings.Count; i += PageL)
                {
                    if (i % PageL == 0)
                    {
                        int Count = i / PageL;
                        j = i + Count;
                        if (j < _Strings.Count)
                        {
                            for (int k = 0; k < _Headers.Count; k++)
                            {
                                _Strings.Insert(j + k, _Headers[k].ToString());
                            }
                        }
                    }
                }
            }
        }
    }
}
