/*
 * Copies a list of channel configurations into a ChannelCollection in the constructor and exposes
 * it through the getter-only Channels, whose attributes pick a type converter and collection
 * editor for property-grid editing.
 */
using System.Collections.Generic;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Modes.TeachIn.Helper;
using System.ComponentModel;
using System.Drawing.Design;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model
{
    class AcquisitionSettings
    {
        private readonly ChannelCollection _channels;

        public AcquisitionSettings(List<IChannelConfig> acquisitionConfigs)
        {
            _channels = new ChannelCollection();

            // Channels are added in input order; a null list throws here.
            foreach (var curChannel in acquisitionConfigs)
            {
                _channels.Add(curChannel);
            }
        }

        [TypeConverter(typeof(EmptyConfigConverter))]
        [Editor(typeof(ChannelCollectionEditor), typeof(UITypeEditor))]
        public ChannelCollection Channels
        {
            get { return _channels; }
        }
    }
}
