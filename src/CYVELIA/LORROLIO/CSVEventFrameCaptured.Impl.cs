/*
 * Copies the frame ID, timestamp and a managed image header out of a native frame info structure.
 */
namespace CYVELIA.LORROLIO
{
	public partial class CSVEventFrameCaptured
	{
		public CSVEventFrameCaptured(SSVIAMAcquiredFrameInfoV1 FrameInfo)
		{
			this.m_llFrameID = FrameInfo.llFrameID;
			this.m_ullTimeStamp = FrameInfo.ullTimeStamp;
			this.m_ImageHeader = new CSVImageHeader(FrameInfo.Header);
		}
	}
}
