/*
 * Event data for SourceUpdated, carrying no values beyond EventArgs.
 */
using System;

namespace CYVELIA.Lib.Imaging
{
    public class SVImageViewSrcUpdatedEventArgs : EventArgs
    {
        
    }
}
