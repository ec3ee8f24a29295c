namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// The image display that shows user IGOOs (in place of the SVImageDispX ActiveX control, which
	/// cannot run on Mono): it takes the vertex positions after a move.
	/// </summary>
	public interface ISVUserIGOODisplay
	{
		void UserIGOOUpdateVertex(int lID, int lVertexIdx, int x, int y);
	}
}
