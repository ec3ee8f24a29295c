using System;

namespace CYVELIA.SVReader.RackClasses
{
    /// <summary>
    /// All exceptions thrown from the SVReader Rack Classes.
    /// </summary>
    public class RackException : SVLib.SVException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public RackException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// RackXDirectionException is thrown when there is an error in the
    /// XOriginPositionMm and XSpaceMm where as result the 
    /// array of X positions,XPositionMmList, could not be calculated.
    /// It is thrown when Rack is created using FiniteRackDescriptor.
    /// </summary>
    public class RackXDirectionException : RackException
    {
        /// <summary>
        /// Raised when the X origin and spacing give no usable X position list.
        /// </summary>
        public RackXDirectionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// RackYDirectionException is thrown when there is an error in the
    /// YOriginPositionMm and YSpaceMm where as result the 
    /// array of Y positions, YPositionMmList, could not be calculated.
    /// It is thrown when Rack is created using FiniteRackDescriptor.
    /// </summary>
    public class RackYDirectionException : RackException
    {
        /// <summary>
        /// Raised when the Y origin and spacing give no usable Y position list.
        /// </summary>
        public RackYDirectionException(string message)
            : base(message)
        {
        }
    }
}
