using CYVELIA.LORROLIO;
using System.Drawing;


namespace CYVELIA.ArrayReaderImaging.Stitching
{
    /// <summary>
    /// Example of custom Registration class
    /// Do nothing but is possible to implement your own matching algorithm
    /// </summary>
    public class DefaultRegistration : IRegistration
    {

        /// <summary>
        /// Always reports a zero offset, with quality 0 left from the constructor.
        /// </summary>
        public RegistrationResult Match(RegistrationParameters parameters, CSVImage image1, CSVImage image2)
        {
            RegistrationResult ret = new RegistrationResult();
            ret.Offset = new System.Drawing.Size(0, 0);

            return ret;
        }
    }
}
