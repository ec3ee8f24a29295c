/*
 * Plain data holder for a spot's id, name and number, plus its node name.
 */
namespace CYVELIA.ArrayReaderImaging.MicroArray
{
    public class Spot
    {
        public const string Nodename = "Spot";

        public string Id { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
    }
}
