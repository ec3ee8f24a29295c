/*
 * A yes/no setting; the data workbook is closed after processing only when it is NO.
 */
namespace CYVELIA.WorkbookAnalysis
{
    public enum eActive
    {
        YES,
        NO
    }
}
