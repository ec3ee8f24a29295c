/*
 * Gives component-model consumers such as a property grid a fixed property list for
 * MicroArrayRefPattern2: the provider hands out a fresh descriptor for every request, whatever
 * type or instance is asked about, and that descriptor returns the same seven properties whatever
 * attribute filter is passed.
 */
using System.ComponentModel;

namespace CYVELIA.ArrayReaderImaging.MicroArray
{
    public class MicroArrayRefPatternTypeDescriptor : CustomTypeDescriptor
    {
        public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            // Each property is created by name against MicroArrayRefPattern2, so these strings and
            // types must be kept in step with that class's public properties when either side is
            // renamed.
            return new PropertyDescriptorCollection(new[] {
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"NOfShapes",typeof(int)),
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"MarkerType",typeof(MicroArrayRefPattern2.Markers)),
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"Array2RefPatternMmX",typeof(double)),
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"Array2RefPatternMmY",typeof(double)),
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"Array2RefPatternScalingFactor",typeof(double)),
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2),"Array2RefPatternRotationAngle",typeof(double)),
  
                    TypeDescriptor.CreateProperty(typeof(MicroArrayRefPattern2), "Shapes",typeof(MicroArrayRefPattern2.ShapeCollection))
            }
            );
        }
    }

    public class MicroArrayRefPatternTypeDescriptionProvider : TypeDescriptionProvider
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(System.Type objectType, object instance)
        {
            return new MicroArrayRefPatternTypeDescriptor();
        }
    }
}
