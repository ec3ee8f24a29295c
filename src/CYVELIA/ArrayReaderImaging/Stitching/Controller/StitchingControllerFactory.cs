/*
 * Chooses and assembles a stitching controller from the registration type in the tile parameters.
 * The FFT type gets its own controller. Every other type gets a standard controller with a
 * minimum-spanning-tree optimizer, a brightness-checking cutter and the default composer, and the
 * types differ only in the registration step.
 */
using System.Collections.Generic;

using CYVELIA.ArrayReaderImaging.Stitching.Cutter;
using CYVELIA.ArrayReaderImaging.Stitching.Composer;
using CYVELIA.ArrayReaderImaging.Stitching.Registration;
using CYVELIA.ArrayReaderImaging.Stitching.Optimizer;
using CYVELIA.SVReader;
using CYVELIA.Lib.Logging;

namespace CYVELIA.ArrayReaderImaging.Stitching.Controller
{
    public static class StitchingControllerFactory
    {
        public static StitchingControllerBase Create(TileParameter tileParam, Dictionary<int, DebugFileNameTemplate> tilesFilePath)
        {
            SVLogger.Debug(string.Format("StitchingControllerFactory, {0}", tileParam.RegistrationType));

            if (tileParam.RegistrationType == Registration.RegistrationType.LaVisionFFT)
            {
                return new StitchingFFTController(tileParam, tilesFilePath);
            }

            IRegistration _reg;

            // TMWeightEdges selects that registration; every other non-FFT value falls back to
            // TMWithSobelAndDustFilter.
            if (tileParam.RegistrationType == Registration.RegistrationType.TMWeightEdges)
            {
                _reg = new TMWeightEdges();
            }
            else
            {
                _reg = new TMWithSobelAndDustFilter();
            }

            // The standard controller is created with IsDebug explicitly set to false.
            return new StitchingStdController(tileParam,
                          _reg,
                          new MinimumSpanningTreeOptimization(),
                          new CutterWithBrightnessCheck(),
                          new DefaultComposer(),
                          tilesFilePath)
                          {
                              IsDebug = false
                          };


        }

    }
}
