using System;

namespace CYVELIA.LORROLIO
{
	/// <summary>
	/// An interactive overlay (IGOO) of an SVImageDisplayControl was grabbed, moved or let go.
	/// </summary>
	public class CSVEventIGOOInteraction : EventArgs
	{
		public enum eAction
		{
			GRAB_START = 0,
			GRAB_END = 1,
			MOVING = 2
		}

		private readonly eAction m_action;
		private readonly int m_IGOOID;

		public CSVEventIGOOInteraction(eAction action, int IGOOID)
		{
			m_action = action;
			m_IGOOID = IGOOID;
		}

		public eAction Action
		{
			get { return m_action; }
		}

		/// <summary>
		/// The ID of the overlay (SVUserIGOO.ID for a user IGOO).
		/// </summary>
		public int IGOOID
		{
			get { return m_IGOOID; }
		}
	}
}
