using System;
using System.Collections;
using System.Windows.Forms;

namespace CYVELIA.SVReader.Modes.TeachIn
{
    /// <summary>
    /// Sorts the rows of a file list by one column, as text; a column whose both cells read as
    /// dates is compared as dates. Order None leaves the rows as they are.
    /// </summary>
    internal class ListViewColumnSorter : IComparer
    {
        public ListViewColumnSorter()
        {
            SortColumn = 0;
            Order = SortOrder.None;
        }

        public int SortColumn { get; set; }

        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None)
            {
                return 0;
            }
            string textX = CellText((ListViewItem)x);
            string textY = CellText((ListViewItem)y);

            DateTime dateX, dateY;
            int result = DateTime.TryParse(textX, out dateX) && DateTime.TryParse(textY, out dateY)
                ? DateTime.Compare(dateX, dateY)
                : string.Compare(textX, textY, StringComparison.CurrentCultureIgnoreCase);

            return Order == SortOrder.Ascending ? result : -result;
        }

        private string CellText(ListViewItem item)
        {
            return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : string.Empty;
        }
    }
}
