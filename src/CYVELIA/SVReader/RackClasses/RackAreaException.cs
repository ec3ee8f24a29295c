using CYVELIA.SVLib;

namespace CYVELIA.SVReader.RackClasses
{
	/// <summary>
	/// Carries the edge that broke a scan area rule so the UI can change only that edge.
	/// </summary>
	public class RackAreaException : SVException
	{
		//should return "Left" or "Right" or "Top" or "Bottom", as the direction of the initial mouse event
		//so we can modify only one edge and re-draw the scan area
		public string Direction { get; set; }

		public RackAreaException(string message, string direction) 
			: base(message)
		{
			Direction = direction;
		}
	}
}
