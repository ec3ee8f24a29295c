/*
 * Lists the values of eRuns: start pages, scan and view modes, scan job config, self-test,
 * teach-in, global settings and import.
 */
namespace CYVELIA.SVReader.Controller
{
    public enum eRuns
    {
        START_PAGE,
        START_PAGE_TEACHIN_SELECTION,
        SCAN_MODE,
        VIEW_MODE,
        SCANJOB_CONFIG,
        SELFTEST_MODE,
        ASSAY_TEACHIN_MODE,
        RACK_TEACHIN_MODE,
        ADJUST_GLOBAL_SETTINGS,
        IMPORT_GAL_FILE
    }
}
