/*
 * Defines one experiment and the delegates for its events. Init takes a config, name, experiment
 * and job IDs, a result path and an imager. Start takes a counter, and the experiment can be
 * aborted or deinitialised. It reports tile progress with the counter, and it reports the end of
 * image acquisition, a finished result with preprocessed images and image buffers, or an error,
 * each by experiment ID.
 */
using System;
using System.Collections.Generic;
using CYVELIA.SVReader.Experiment;
using CYVELIA.Imaging;

namespace CYVELIA.SVReader.Interfaces
{
    public delegate void ExperimentTileScannedHandler(int experimentCounter, double progress);
    public delegate void ExperimentImageAcqFinishedHandler(string experimentId);
    public delegate void ExperimentFinishedHandler(string experimentId, ExperimentResult result, List<ImagePlus> preprocessedImages, List<SVImageBuffer> imageBuffers);
    public delegate void ExperimentError(string experimentId, Exception err);

    public interface IExperiment
    {
        void Init(SVExperimentConfig config, string name, string experimentId, String jobId, String resultPath, IImager imager);
        void DeInit();
        void Start(int experimentCounter);
        void Abort();
        string ID { get; }

        event ExperimentTileScannedHandler OnProgress;
        event ExperimentImageAcqFinishedHandler OnImageAcqFinished;
        event ExperimentFinishedHandler OnFinished;
        event ExperimentError OnError;
    }
}
