/*
 * Keeps IChannelConfig objects in a list and describes itself to a property grid as one read-only,
 * expandable property per channel, named by its 1-based position. GetProperties builds a fresh
 * ChannelPropertyDescriptor for each index on every call. Each descriptor reads its channel by
 * index, and takes its value, type and description from that channel. Because the expandable
 * converter lists the channel's own properties, the user can edit the channel's fields, but the
 * row itself cannot be replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using CYVELIA.SVReader.Interfaces;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.Channels.Model
{
    /// <summary>
    /// The acquisition channels of an assay, in scan order, as a property grid shows them: one
    /// expandable row per channel ("Channel 1", "Channel 2", ...) whose rows edit the channel
    /// itself.
    /// </summary>
    internal class ChannelCollection : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(IChannelConfig channel)
        {
            // Appends at the end, so the new channel becomes the highest-numbered "Channel n" row.
            List.Add(channel);
        }

        public void Remove(IChannelConfig channel)
        {
            List.Remove(channel);
        }

        public IChannelConfig this[int index]
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying
            // list.
            get { return (IChannelConfig)List[index]; }
        }

        /// <summary>
        /// The channels in order, as the experiment configuration holds them.
        /// </summary>
        public List<IChannelConfig> ToList()
        {
            // Builds a new list holding the same channel objects: reordering that list leaves this
            // collection alone, but editing a channel changes it here too.
            var channels = new List<IChannelConfig>();
            foreach (IChannelConfig channel in List)
            {
                channels.Add(channel);
            }
            return channels;
        }

        #region ICustomTypeDescriptor: one property per channel

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored and every channel yields a row; with three channels
            // the rows are "Channel 1" to "Channel 3".
            var properties = new PropertyDescriptorCollection(null);
            for (int i = 0; i < List.Count; i++)
            {
                properties.Add(new ChannelPropertyDescriptor(this, i));
            }
            return properties;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Passing true makes TypeDescriptor skip this class's own ICustomTypeDescriptor, so these
        /// calls return default metadata instead of calling back into this class.
        /// </summary>
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        /// <summary>
        /// The collection itself owns every channel row, so each descriptor receives the collection
        /// as its component.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        #endregion

        private class ChannelPropertyDescriptor : PropertyDescriptor
        {
            private readonly ChannelCollection _collection;
            /// <summary>
            /// The descriptor keeps a position, not a channel, so it works only while the list
            /// still has that index; after a removal the grid must fetch new descriptors.
            /// </summary>
            private readonly int _index;

            public ChannelPropertyDescriptor(ChannelCollection collection, int index)
                : base("Channel " + (index + 1), new Attribute[] { new TypeConverterAttribute(typeof(ExpandableObjectConverter)) })
            {
                // The base name comes from the index, so index 0 becomes "Channel 1", and
                // ExpandableObjectConverter gives the row its expand box.
                _collection = collection;
                _index = index;
            }

            public override string Description
            {
                get { return _collection[_index].Description; }
            }

            public override Type ComponentType { get { return typeof(ChannelCollection); } }
            /// <summary>
            /// Read-only stops the row from swapping the channel out, which is why SetValue and
            /// ResetValue do nothing; the channel's own fields below the row remain editable.
            /// </summary>
            public override bool IsReadOnly { get { return true; } }
            /// <summary>
            /// The runtime type is used, so the grid lists the properties of the concrete channel
            /// class.
            /// </summary>
            public override Type PropertyType { get { return _collection[_index].GetType(); } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return _collection[_index]; }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }
}
