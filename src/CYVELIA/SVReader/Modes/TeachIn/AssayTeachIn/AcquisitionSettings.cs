/*
 * Wraps a list of channel configurations in a ChannelCollection exposed through Channels for a
 * property-grid style view. Channels has a type converter whose expanded entry lists the
 * properties of the EmptyConfigConverter type instead of the channels. Its UITypeEditor reports
 * edit style None, so no editing dialog is offered.
 */
using System;
using System.Collections.Generic;
using CYVELIA.SVReader.Interfaces;
using System.Drawing.Design;
using System.ComponentModel;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    class EmptyConfigConverter :  ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(typeof(EmptyConfigConverter), attributes);
           
        }
    }

    class AcquisitionSettings
    {
        private readonly ChannelCollection m_channels;

        public AcquisitionSettings(List<IChannelConfig> acquisitionConfigs)
        {
            m_channels = new ChannelCollection();
            // Configs are added in list order, and a null list makes the constructor throw.
            foreach (var config in acquisitionConfigs)
                m_channels.Add(config);
        }
        [Editor(typeof(ChannelCollectionEditor),
                  typeof(UITypeEditor)),
         TypeConverter(typeof(EmptyConfigConverter))]
        public ChannelCollection Channels
        {
            get { return m_channels; }
        }
    }
    class ChannelCollectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }
}
