namespace CYVELIA.SVLib.Import.GAL
{
    /// <summary>
    /// One spot line of a GAL file body: its block (null when the header defines none with that
    /// number), column, row, id and name.
    /// </summary>
    public class Entry
    {
        public Block Block { get; set; }
        public int Column { get; set; }
        public int Row { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
