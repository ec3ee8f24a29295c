/*
 * Runs image preprocessing for all channels on one background task fed by a queue of
 * ProcessingTickets. Callers first add one ScanIPPreprocessing per channel with AddChannel, then
 * call Init, then push tickets with PreprocessEnqueue. The task sends each ticket to the algorithm
 * for its channel, and that algorithm reports through the result callback. A ManualResetEvent
 * wakes the task when work arrives. A cancellation token ends the task on Abort, on Dispose or on
 * the first failed ticket, whose exception goes to the error callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CYVELIA.Hal.Interfaces;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.Lib.Logging;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader;

namespace SelviRel.Imager.Imaging
{
    public class WorkerPreprocessing : IDisposable
    {
        #region private data
        private readonly ScanIPPreprocessing[] _algoPreprocessing;
        private readonly int _channelCount;
        private readonly Action<ProcessingTicket> _onPreprocessingResult;
        private readonly Action<Exception> _onError;

        private bool _disposed;
        private readonly Task _tsk;
        private readonly ConcurrentQueue<ProcessingTicket> _queue = new ConcurrentQueue<ProcessingTicket>();

        private readonly ManualResetEvent _event = new ManualResetEvent(false);
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        #endregion

        #region public methods

        public WorkerPreprocessing(int channelCount, Action<ProcessingTicket> onPreprocessingResult, Action<Exception> onError)
        {
            // Slots stay null until AddChannel fills them. Init, Abort and the worker all index
            // into this array, so every channel needs AddChannel first.
            _algoPreprocessing = new ScanIPPreprocessing[channelCount];
            _channelCount = channelCount;
            _onPreprocessingResult = onPreprocessingResult;
            _onError = onError;

            // The task starts at once and blocks on _event until the first ticket or an Abort
            // arrives.
            _tsk = Task.Factory.StartNew(Worker);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // clean up preprocessing algos here
                Abort();
                _cancellation.Dispose();

                // Tickets still queued after the task has stopped are never processed; they are
                // disposed here to release their images.
                while (!_queue.IsEmpty)
                {
                    ProcessingTicket ticket;
                    if (_queue.TryDequeue(out ticket))
                    {
                        SVLogger.Warn(String.Format("WorkerPreprocessing.Dispose, Cancelling ticket processing, Channel={0}, TileId={1}",
                            ticket.ChannelIdx, ticket.TileID));
                        ticket.Dispose();
                    }
                }

                SVLogger.Debug("WorkerPreprocessing, disposed");
                _disposed = true;
            }
        }

        public void Abort()
        {
            // Acts only before Dispose: first each channel algorithm is told to drop its done
            // callback, then the token is cancelled.
            if (!_tsk.IsCanceled && !_disposed)
            {
                foreach (var algo in _algoPreprocessing)
                {
                    algo.Abort();
                }

                _cancellation.Cancel();
                _event.Set(); /*_cancellation token is checked in Worker()*/
                // Waits at most five seconds for the task to end and returns after that even if
                // the current ticket is still running.
                _tsk.Wait(5000);
            }
        }
        #endregion

        #region private methods

        private void Worker()
        {
            SVLogger.Debug("WorkerPreprocessing, new Task created");

            while (!_cancellation.IsCancellationRequested)
            {
                // Blocks until PreprocessEnqueue or Abort sets the event.
                _event.WaitOne();
                // Reset before the queue is read, so a ticket enqueued while the queue is being
                // emptied sets the event again and is not left waiting.
                _event.Reset();

                // Drains every queued ticket on each wake-up and checks the token between tickets,
                // so an Abort stops the loop after the current ticket.
                while (!_cancellation.IsCancellationRequested && !_queue.IsEmpty)
                {
                    // don't do until new image is available
                    IsActive = true;

                    ProcessingTicket ticket;
                    if (_queue.TryDequeue(out ticket))
                    {
                        try
                        {
                            // ChannelIdx selects the algorithm, so it must be below the channel
                            // count and that slot must already be filled.
                            _algoPreprocessing[ticket.ChannelIdx].Preprocess(ticket, _onPreprocessingResult);
                        }
                        catch (Exception ex)
                        {
                            // Without this ticket its tile is never complete, so the worker stops
                            // and reports the error instead of ending its task unseen.
                            _cancellation.Cancel();
                            _onError(ex);
                        }
                    }
                }

                // IsActive is true only while the queue is being drained and goes back to false
                // before the worker waits again.
                IsActive = false;
            }
            SVLogger.Debug("WorkerPreprocessing, Task ended");
        }
        #endregion

        #region public methods
        /// <summary>
        /// Contains the number of channels used for scanning
        /// </summary>
        public int ChannelCount
        {
            get { return _channelCount; }
        }

        public bool IsActive { get; private set; }

        public void AddChannel(int channelIdx, AlgoFlipConfig scanAreaFlipConfig, AlgoRotateConfig scanAreaRotateConfig)
        {
            _algoPreprocessing[channelIdx] = new ScanIPPreprocessing(scanAreaFlipConfig, scanAreaRotateConfig);
        }

        /// <summary>
        /// Initializes the specified image processing algorithms.
        /// </summary>
        /// <param name="imagerParams">The imager parameters.</param>
        /// <param name="darkImages">The dark images.</param>
        public void Init(SelviRelImagerParams imagerParams, List<CSVImage> darkImages)
        {
            for (int c = 0; c < _channelCount; c++)
            {
                var algo = _algoPreprocessing[c];

                CSVImage shadingCoeffs;
                // Shading coefficients and remap settings are looked up by the illumination of the
                // channel. When a key is missing, TryGetValue leaves null and that channel skips
                // the step.
                imagerParams.ShadingCoeffs.TryGetValue(ChannelHelpers.HalId2IllumId(imagerParams.Channels[c].IlluminationId), out shadingCoeffs);

                SVRemap.Properties remapProps;
                imagerParams.RemapProps.TryGetValue(ChannelHelpers.HalId2IllumId(imagerParams.Channels[c].IlluminationId), out remapProps);

                uint darkImageOffset = 0;
                if (darkImages != null)
                {
                    DarkImageOffset  tmp = imagerParams.ArrayReader.ArrayReaderCapabilities.DarkImageOffset;
                    // The offset is chosen by the bit depth of the channel's dark image: 8 bits
                    // uses DarkImageOffset8Bit and any other depth uses the 16-bit value.
                    // darkImages is indexed by channel, so it needs an entry for each channel.
                    darkImageOffset = (darkImages[c].GetImageHeader().NofBitsPerPixel == 8) ? tmp.DarkImageOffset8Bit : tmp.DarkImageOffset16Bit;
                }
                // Without dark images every channel gets a null dark image and an offset of 0,
                // which turns off both dark subtraction and full range adaption.
                algo.Init(darkImages == null ? null : darkImages[c], shadingCoeffs, remapProps, darkImageOffset);
            }
        }

        public void PreprocessEnqueue(ProcessingTicket ticket)
        {
            // Enqueued before the event is set, so the worker finds the ticket when it wakes.
            _queue.Enqueue(ticket);
            SVLogger.Debug(String.Format("WorkerPreprocessing.PreprocessEnqueue, QueueLength={0}, Channel={1}, TileId={2}",
                            _queue.Count, ticket.ChannelIdx, ticket.TileID));
            _event.Set();
        }
        #endregion
    }
}
