using System;
using System.Collections.Generic;

namespace CYVELIA.Hal.ArrayReader
{
    internal class TmcLedControl : LedControl
    {
        // The constructor receives a reference to the TmcAxesControl instance
        public TmcLedControl(SVTMCAxesControl tmcAxesControl)
        {
            tmcAxesControl_ = tmcAxesControl;

            // Only yellow and red have outputs on bank 2; other colours are ignored or rejected in
            // EnableLed.
            led2DoutMap_ = new Dictionary<eLed,SVTMCAxesControl.eTypeOutputBank2>();
            led2DoutMap_.Add(eLed.LED_YELLOW, SVTMCAxesControl.eTypeOutputBank2.Dout4);
            led2DoutMap_.Add(eLed.LED_RED, SVTMCAxesControl.eTypeOutputBank2.Dout5);
        }

        public override void Close()
        {
        }

        public override void EnableLed(eLed LedId, bool bEnable)
        {
            if (led2DoutMap_.ContainsKey(LedId) == false)
            {
                // INVALID_COLOR and green (which has no output on bank 2) are silently ignored
                // rather than treated as an error.
                if (LedId == eLed.INVALID_COLOR || LedId == eLed.LED_GREEN)
                {
                    return;
                }
                throw new Exception("Invalid LED");
            }

            // Map the passed LedId to the corresponding dOut and call
            // TmcAxesControl's method with corresponding parameters
            tmcAxesControl_.SetOutput(led2DoutMap_[LedId], bEnable);
        }

        public override bool IsLedEnabled(eLed LedId)
        {
            if (LedId == eLed.INVALID_COLOR || LedId == eLed.LED_GREEN)
            {
                // INVALID_COLOR always reports enabled, so callers need no special case.
                return true;
            }

            // Map the passed LedId to the corresponding dOut and call
            // TmcAxesControl's method with corresponding parameters
            bool laserEnabled = tmcAxesControl_.GetInput(led2DoutMap_[LedId]);
            return laserEnabled;
        }

        private SVTMCAxesControl tmcAxesControl_;

        private Dictionary<eLed, SVTMCAxesControl.eTypeOutputBank2> led2DoutMap_;
    }
}
