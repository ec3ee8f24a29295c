/*
 * Parses and matches well IDs made of a row letter followed by a column number, such as "A4".
 * IsMatching normalises whitespace and case, then compares an ID with a pattern that may use '*'
 * in place of the row or the column. GetRow and GetCol each reject IDs that contain a wildcard or
 * are too short with SVException before converting. GetRowCol combines the two into a zero-based
 * RowCol.
 */
using System;
using System.Linq;
using CYVELIA.SVLib;

namespace CYVELIA.SVReader
{
    public static class ScanAreaIDHelper
    {
        /// <summary>
        /// Mutable zero-based row and column pair, as built by GetRowCol.
        /// </summary>
        public struct RowCol
        {
            #region Private members

            private int m_row;
            private int m_col;

            #endregion

            public RowCol(int row, int col)
            {
                m_row = row;
                m_col = col;
            }

            public int Row
            {
                get { return m_row; }
                set { m_row = value; }
            }

            public int Col
            {
                get { return m_col; }
                set { m_col = value; }
            }
        }

        /// <summary>
        /// Cases are checked in order: "*" matches any ID; a two-character "X*" compares only the
        /// row letter, so "B*" matches "B12"; "*N" compares everything after the first character,
        /// so "*4" matches "C4" but not "C14"; anything else needs an exact match. A longer pattern
        /// such as "AB*" falls through to the exact comparison.
        /// </summary>
        public static bool IsMatching(string wellID, string pattern)
        {
            bool matching = false;

            wellID = wellID.Trim().ToUpper();
            pattern = pattern.Trim().ToUpper();

            if (wellID.Contains("*"))
            {
                throw new SVException(-13, "Wildcards in well id are not allowed");
            }

            if (wellID.Length < 2)
            {
                throw new SVException(-14, "Well id is to short");
            }

            if ((pattern.Length == 1) && (pattern == "*"))
            {
                matching = true;
            }
            else if ((pattern.Length == 2) && (pattern[1] == '*'))
            {
                if (wellID[0] == pattern[0])
                {
                    matching = true;
                }
            }
            else if ((pattern.Length >= 2) && (pattern[0] == '*'))
            {
                if (string.Compare(wellID.Substring(1), pattern.Substring(1)) == 0)
                {
                    matching = true;
                }
            }
            else if ((wellID.Length >= 2) && (string.Compare(wellID, pattern) == 0))
            {
                matching = true;
            }

            return matching;
        }

        // utility function to convert a well id like 'A4' to int values for row and col
        public static int GetRow(string wellID)
        {
            if (wellID.Contains("*"))
            {
                throw new SVException(-13, "Wildcards in well id are not allowed");
            }

            if (wellID.Length < 2)
            {
                throw new SVException(-14, "Well id is to short");
            }

            // The row letter becomes zero-based, so 'A' gives 0 and 'C' gives 2. There is no
            // trimming or upper-casing here, so 'a' gives 32.
            return wellID[0] - 'A';
        }

        // utility function to convert a well id like 'A4' to int values for row and col
        public static int GetCol(string wellID)
        {
            if (wellID.Contains("*"))
            {
                throw new SVException(-13, "Wildcards in well id are not allowed");
            }

            if (wellID.Length < 2)
            {
                throw new SVException(-14, "Well id is to short");
            }

            // The column is one-based in the ID, so "A4" gives 3. A non-numeric rest such as "AB"
            // makes Int32.Parse throw FormatException.
            int col = Int32.Parse(wellID.Substring(1)) - 1;

            return col;
        }

        // utility function to convert a well id like 'A4' to int values for row and col
        public static RowCol GetRowCol(string wellID)
        {
            // Example: "C12" gives Row 2, Col 11.
            return new RowCol(GetRow(wellID), GetCol(wellID));
        }
    }
}
