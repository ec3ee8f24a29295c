/*
 * Wraps one MicroArrayLayout so that a property grid shows it as a single read-only "Microarray
 * Layout" entry in the "Microarray" category.
 */
using System.ComponentModel;
using System.Drawing.Design;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVReader.Utils;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn
{
    class MicroarrayLayoutCollection
    {
        private readonly MicroArrayLayout m_microArrayLayout;

        public MicroarrayLayoutCollection(MicroArrayLayout microArrayLayout)
        {
            m_microArrayLayout = microArrayLayout;
        }

        /// <summary>
        /// EmptyConfigConverter leaves this row's summary text blank, but the user can still expand
        /// it to edit the layout's own properties.
        /// </summary>
        [DisplayName("Microarray Layout"), Category("Microarray")]
        [TypeConverter(typeof(EmptyConfigConverter))]
        public MicroArrayLayout MicroArrayLayout
        {
            get
            {
                return m_microArrayLayout;
            }
        }
    }
}
