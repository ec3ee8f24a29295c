/*
 * Checks that a scan area can be reached by the stage before scanning. The instance method shrinks
 * the area to the positions the field-of-view centre must visit, maps the stage travel area into
 * the same coordinates with the inverse transform, and then runs the static bounds check. That
 * check tests one side per axis, chosen by the flags, and throws RackAreaException naming the
 * first failing axis. Without a transformation, no check is done.
 */
using System;
using System.Drawing;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader.PlateHolderClasses;

namespace CYVELIA.SVReader.RackClasses
{
    public class ScanAreaValidator : IScanAreaValidator
    {
        private readonly IReaderCoordTransformation _stageCoordTransformation;
        private readonly RectangleF _stageTravelAreaMm;
        private readonly SizeF _fieldOfView;

        public RectangleF Range
        {
            get => _stageTravelAreaMm;
        }

        public ScanAreaValidator(RectangleF stageTravelAreaMm, SizeF fieldOfView, IReaderCoordTransformation stageCoordTransformation)
        {
            _stageTravelAreaMm = stageTravelAreaMm;
            _stageCoordTransformation = stageCoordTransformation;
            _fieldOfView = fieldOfView;
        }

        public void Validate(string areaId, RectangleF scanAreaMm, bool checkLowerX, bool checkLowerY)
        {
            if (_stageCoordTransformation == null)
                return;
            
            // If the area is narrower than the field of view, one centred position is enough: X 10
            // and width 3 give left 11.5 and width 0.
            float left = scanAreaMm.Width < _fieldOfView.Width ? scanAreaMm.X + scanAreaMm.Width /2 : scanAreaMm.X + _fieldOfView.Width / 2;
            float top = scanAreaMm.Height < _fieldOfView.Height ? scanAreaMm.Y + scanAreaMm.Height / 2 : scanAreaMm.Y + _fieldOfView.Height / 2;
            // Otherwise the area shrinks by half the field of view on each side: X 10, width 20
            // and a field of view of 4 give left 12 and width 16, so the right edge is 28.
            float width = scanAreaMm.Width < _fieldOfView.Width ? 0 : scanAreaMm.Width - _fieldOfView.Width;
            float height = scanAreaMm.Height < _fieldOfView.Height ? 0 : scanAreaMm.Height - _fieldOfView.Height; 

 

            RectangleF rect = new RectangleF(left, top, width, height );
            // Maps the stage travel area into scan-area coordinates, so both rectangles are
            // compared in the same system.
            RectangleF transformedStageTravelAreaMm = _stageCoordTransformation.AreaInv(_stageTravelAreaMm);

            Validate(areaId, rect, transformedStageTravelAreaMm, checkLowerX, checkLowerY);
        }

        public static void Validate(string areaId, RectangleF area1, RectangleF area2, bool checkLowerX, bool checkLowerY)
        {
            // For each axis only one bound is tested: the lower one when the flag is true,
            // otherwise the upper one. X is tested before Y, so the exception reports the first
            // axis that fails.
            if (checkLowerX && area1.Left < area2.Left)
            {
                var axis = "X";
                throw new RackAreaException(GetValidationErrorMsg(areaId, area2.Left, area1.Left, axis), axis);
            }
            if (!checkLowerX && area1.Right > area2.Right)
            {
                var axis = "X";
                throw new RackAreaException(GetValidationErrorMsg(areaId, area2.Right, area1.Right, axis), axis);
            }
            if (checkLowerY && area1.Top < area2.Top)
            {
                var axis = "Y";
                throw new RackAreaException(GetValidationErrorMsg(areaId, area2.Top, area1.Top, axis), axis);
            }
            if (!checkLowerY && area1.Bottom > area2.Bottom)
            {
                var axis = "Y";
                throw new RackAreaException(GetValidationErrorMsg(areaId, area2.Bottom, area1.Bottom, axis), axis);
            }
            
        }

        private static string GetValidationErrorMsg(string areaId, double v1, double v2, string direction)
        {
            // The difference is limit minus value; a lower-bound failure gives a positive
            // difference, so the message says "increased", and an upper-bound failure gives a
            // negative one, so it says "decreased". With limit 5 and left 3, the difference is 2.
            // The numbers themselves do not appear in the message.
            double diff = v1 - v2;
            string option = "increased";
            if (diff < 0)
            {
                diff *= -1;
                option = "decreased";
            }
            return $"Defined Scan Areas not valid.\r\nOne of the {direction} parameters needs to be {option}.";
        }
    }
}
