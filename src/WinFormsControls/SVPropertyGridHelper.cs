using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

namespace WinFormsControls
{
	public class SVPropertyGridHelper
	{
		public static void MoveSplitter(System.Windows.Forms.PropertyGrid propertyGrid, int x)
		{
			// Reaches the grid's non-public "gridView" field and its MoveSplitterTo method through
			// reflection, so a missing member throws at run time rather than failing to compile.
			// Mono's grid view has no MoveSplitterTo; its splitter is set as a share of the view's width.
			FieldInfo monoGridView = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic);
			if (monoGridView != null)
			{
				Control view = (Control)monoGridView.GetValue(propertyGrid);
				if (view.Width > 0)
					view.GetType().GetProperty("SplitterPercent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
						.SetValue(view, (double)x / view.Width, null);
				return;
			}
			object gridView = typeof (PropertyGrid).InvokeMember("gridView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, propertyGrid, null);
			gridView.GetType().InvokeMember("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, gridView, new object[] { x });
		}
		
		public static void MoveSplitterToLongestDisplayName(PropertyGrid propertyGrid, int iPadding)
		{
			try
			{
				// find longest display name among properties
                Type T = propertyGrid.SelectedObject.GetType();
                string sLongestName = "";
                foreach (PropertyInfo pi in T.GetProperties())
                {
                    foreach (Attribute attribute in pi.GetCustomAttributes(typeof(DisplayNameAttribute), false))
					{
						// Exact type match skips subclasses of DisplayNameAttribute, even though
						// GetCustomAttributes returned them.
						if (attribute.GetType() == typeof(DisplayNameAttribute))
						{
							DisplayNameAttribute dna = (DisplayNameAttribute)attribute;
							// Length in characters, not rendered width, picks the name; with no
							// display names the string stays empty.
							if (dna.DisplayName.Length > sLongestName.Length) sLongestName = dna.DisplayName;
						}
					}
                }
                {
                    Size longestTextSize = TextRenderer.MeasureText(sLongestName, propertyGrid.Font);
                    MoveSplitter(propertyGrid, longestTextSize.Width + iPadding);
                }
            }
            catch(Exception ex) 
            {
                // A null SelectedObject or a failed reflection call lands here and is only shown,
                // not rethrown.
                MessageBox.Show(propertyGrid, ex.Message, "GUI error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

	}
}
