using System;
using System.Collections;
using System.Windows.Forms;

namespace WinFormsControls
{
    /// <summary>
    /// Sorts a ListView's items by the text of one column (SortColumn) in the given Order; texts
    /// that both read as dates or numbers compare as such.
    /// </summary>
    public class ListViewColumnSorter : IComparer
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
            string a = Text((ListViewItem)x), b = Text((ListViewItem)y);
            int result;
            DateTime da, db;
            double na, nb;
            if (DateTime.TryParse(a, out da) && DateTime.TryParse(b, out db))
                result = da.CompareTo(db);
            else if (double.TryParse(a, out na) && double.TryParse(b, out nb))
                result = na.CompareTo(nb);
            else
                result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            return Order == SortOrder.Ascending ? result : -result;
        }

        private string Text(ListViewItem item)
        {
            return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : "";
        }
    }
}
