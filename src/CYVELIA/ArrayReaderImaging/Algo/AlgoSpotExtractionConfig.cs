/*
 * Plain property holder for spot extraction settings; the empty constructor leaves every property
 * at its type default, so AlgoSettings stays null until a caller assigns it.
 */
#region Using Directives
using CYVELIA.SVLib;
#endregion

namespace CYVELIA.ArrayReaderImaging.Algo
{
	public class AlgoSpotExtractionConfig
	{
		// ---------------------------------------------------
		// Properties
		// ---------------------------------------------------

		public int SpotDistMin	{ get; set; }
		public int SpotRadiusMin { get; set; }
		public int SpotRadiusMax { get; set; }
		public MicroArray.MicroArrayRefPattern2.Markers MarkerType { get; set; }
		public AlgoOrientationDetectionConfig AlgoSettings { get; set; }

		// ---------------------------------------------------
		// Constructor(s)
		// ---------------------------------------------------
		#region Constructor(s)
		public AlgoSpotExtractionConfig()
		{
		}
		#endregion
	}
}
