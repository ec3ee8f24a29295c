/*
 * Contract validating a named scan area rectangle and exposing a Range rectangle.
 */
using System.Drawing;

namespace CYVELIA.SVReader.RackClasses
{
    public interface IScanAreaValidator
    {
        void Validate(string areaId, RectangleF scanAreaMm, bool checkLowerX, bool checkLowerY);

        RectangleF Range { get; }
    }
}
