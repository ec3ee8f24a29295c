/*
 * Exposes one microarray layout as a read-only property whose System.ComponentModel attributes set
 * its category, display name and type converter for component-model consumers.
 */
using System.ComponentModel;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVReader.Modes.TeachIn.Helper;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern.Model
{
    internal class MicroarrayLayoutCollection
    {
        private readonly MicroArrayLayout m_microArrayLayout;

        /// <summary>
        /// The layout is stored as given, with no null check, and cannot be replaced afterwards.
        /// </summary>
        public MicroarrayLayoutCollection(MicroArrayLayout microArrayLayout)
        {
            m_microArrayLayout = microArrayLayout;
        }

        [Category("Microarray")]
        [DisplayName("Microarray Layout")]
        [TypeConverter(typeof(EmptyConfigConverter))]
        public MicroArrayLayout MicroArrayLayout
        {
            get { return m_microArrayLayout; }
        }
    }
}
