/*
 * Event data that carries the id of the area that was clicked.
 */
using System;

namespace WinFormsControls.AreaSelection
{
	public class AreaClickEventArgs: EventArgs
	{
		public AreaClickEventArgs(string areaId)
		{
            AreaId = areaId;
		}

		public string AreaId { get; private set; }
	}
}
