/*
 * Sorts scan positions written as one letter followed by a number, ordering by the number first
 * and by the letter second.
 */
using System;
using System.Collections.Generic;

namespace CYVELIA.SVReader.Modes.Scan
{
    public class ScanPositionColByColComparer : IComparer<String>
    {
        #region Implementation of IComparer<in string>

        public int Compare(string a, string b)
        {
            //Position LetterNumber to NumberLetter
            string numberA = a.Substring(1);
            string numberB = b.Substring(1);
            // When the number parts are equal the letters decide, so A3 sorts before B3. Otherwise
            // B1 sorts before A2 because 1 - 2 is negative. A tail that is not a number makes
            // Convert.ToInt32 throw.
            if (numberA == numberB)
            {
                string letterA = a.Substring(0, 1);
                string letterB = b.Substring(0, 1);
                return string.Compare(letterA, letterB);
            }
            else
            {
                int iNumberA = Convert.ToInt32(numberA);
                int iNumberB = Convert.ToInt32(numberB);
                return iNumberA - iNumberB;
            }
        }

        #endregion
    }
}
