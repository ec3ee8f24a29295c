/*
 * Holds one workbook data entry: channel and well ids plus column and row counts, set only by the
 * constructor and never validated.
 */
namespace CYVELIA.AR.PlugIn.Workbook
{
    public class WorkbookDataItem
    {
        public WorkbookDataItem(string channelId, string wellId, int columns, int rows)
        {
            ChannelId = channelId;
            WellId = wellId;
            Columns = columns;
            Rows = rows;
        }

        public string ChannelId { get; private set; }
        public string WellId { get; private set; }
        public int Columns { get; private set; }
        public int Rows { get; private set; }
    }
}
