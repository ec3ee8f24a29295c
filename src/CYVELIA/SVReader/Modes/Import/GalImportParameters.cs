/*
 * Holds the values a PropertyGrid edits during the GAL import's parameter step. The attributes
 * group and label the editable properties and keep the two choice lists out of the grid. The
 * nested converters turn TemplateAssay and Block into drop-downs that offer only the entries of
 * Assays and Blocks, read from the instance the grid is editing. ImportStart.ReadFile builds the
 * lists and proposes the values; Import reads them back.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CYVELIA.SVReader.Modes.Import
{
    /// <summary>
    /// What the GAL_PARAMETER step asks for: the new assay's name, the assay whose channels and
    /// algorithms it takes, the GAL block that becomes its micro array and the spot distances.
    /// </summary>
    public class GalImportParameters
    {
        /// <summary>
        /// The lists are kept as given. ReadFile passes { 0 } when the file has no blocks, so
        /// Block's drop-down still offers the value 0.
        /// </summary>
        public GalImportParameters(IList<string> assays, IList<int> blocks)
        {
            Assays = assays;
            Blocks = blocks;
        }

        /// <summary>
        /// Hidden from the grid; this list and Blocks exist only as the converters' source of
        /// choices.
        /// </summary>
        [Browsable(false)]
        public IList<string> Assays { get; private set; }

        [Browsable(false)]
        public IList<int> Blocks { get; private set; }

        [Category("Assay")]
        [DisplayName("Name")]
        [Description("The name of the new assay.")]
        public string AssayName { get; set; }

        [Category("Assay")]
        [DisplayName("Template assay")]
        [Description("The assay whose channels, reference pattern and algorithms the new assay takes.")]
        [TypeConverter(typeof(AssayNameConverter))]
        public string TemplateAssay { get; set; }

        /// <summary>
        /// Import looks this number up among the parsed blocks; when the file has none, it takes
        /// the entries whose block is null.
        /// </summary>
        [Category("Micro array")]
        [DisplayName("GAL block")]
        [Description("The block of the GAL file that becomes the micro array (0: the file has no blocks).")]
        [TypeConverter(typeof(BlockConverter))]
        public int Block { get; set; }

        /// <summary>
        /// In millimetres. ReadFile proposes 0.2, or the block's spacing divided by 1000, for
        /// example 150 becomes 0.15.
        /// </summary>
        [Category("Micro array")]
        [DisplayName("Spot Distance-X (mm)")]
        [Description("Distance (mm) between a spot-center and its neighbor's center in horizontal direction")]
        public double SpotDistMmX { get; set; }

        [Category("Micro array")]
        [DisplayName("Spot Distance-Y (mm)")]
        [Description("Distance (mm) between a spot-center and its neighbor's center in vertical direction")]
        public double SpotDistMmY { get; set; }

        /// <summary>
        /// The existing assays as the template's choices.
        /// </summary>
        private class AssayNameConverter : StringConverter
        {
            /// <summary>
            /// Supported makes the grid show a drop-down, and exclusive keeps the user from typing
            /// a value that is not in the list.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // With no context, or an instance of another type, the drop-down is empty.
                var parameters = context == null ? null : context.Instance as GalImportParameters;
                // The cast gives both branches of the conditional the ICollection type that the
                // StandardValuesCollection constructor takes.
                return new StandardValuesCollection(parameters == null ? new string[0] : (System.Collections.ICollection)parameters.Assays);
            }
        }

        /// <summary>
        /// The GAL file's blocks as the block's choices.
        /// </summary>
        private class BlockConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // As for the assays: without a GalImportParameters instance the grid offers no
                // blocks.
                var parameters = context == null ? null : context.Instance as GalImportParameters;
                return new StandardValuesCollection(parameters == null ? new int[0] : (System.Collections.ICollection)parameters.Blocks);
            }
        }
    }
}
