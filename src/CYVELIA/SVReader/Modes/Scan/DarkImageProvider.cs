/*
 * Acquires dark frames with the illumination switched off and caches one per exposure time, keyed
 * by the exposure rounded to whole milliseconds. StartGetDarkImage records the key and starts an
 * asynchronous snap on the first image sensor. AcquisitionCompleted later stores the result under
 * that key and raises OnDarkImageAcquired. GetDarkImage reads the cache, and Dispose releases
 * every cached image.
 */
using CYVELIA.Hal.Interfaces;
using CYVELIA.LORROLIO;
using CYVELIA.SVReader.Interfaces;
using System.Collections.Generic;

namespace CYVELIA.SVReader.Modes.Scan
{
    internal class DarkImageProvider : IDarkImageProvider
    {
        private bool disposed = false;
        /// <summary>
        /// Keys are exposure times rounded to whole milliseconds; the provider owns and disposes
        /// the stored images.
        /// </summary>
        private readonly Dictionary<int, CSVImage> m_DarkImages = new Dictionary<int, CSVImage>();
        private int m_DarkImageExpTime;

        ~DarkImageProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer passes false, so cached images are only disposed through an explicit
        /// Dispose call; the flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                foreach (var img in m_DarkImages.Values)
                {
                    img.Dispose();
                }
            }
            disposed = true;
        }

        public CSVImage GetDarkImage(double exposureTime_ms)
        {
            // Adding 0.5 before truncating rounds a positive exposure half up: 12.5 ms gives key
            // 13 and 12.49 ms gives key 12.
            int key = (int)(exposureTime_ms + 0.5);  // round!
            CSVImage img;
            if (m_DarkImages.TryGetValue(key, out img))
            {
                return img;
            }
            // TryGetValue leaves img null when no image is cached for the key, so callers get
            // null.
            return img;
        }

        public void StartGetDarkImage(double exposureTime_ms)
        {
            List<Illumination> channels = new List<Illumination>();
            Illumination illum = new Illumination();
            illum.Id = Globals.HalArrayReader.ImageSensors[0].Channels[0].ID;
            illum.Intensity = 0;
            channels.Add(illum);
            // The callback reads this key, so a second start before completion changes where the
            // first image is stored.
            m_DarkImageExpTime = (int)(exposureTime_ms + 0.5);
            // grab a new image with the requested exposure time and the illumination switched off
            Globals.HalArrayReader.ImageSensors[0].StartSnap(exposureTime_ms, channels, ImageQuality.TimingCritical, null, AcquisitionCompleted);
        }

        public void Abort()
        {
            Globals.HalArrayReader.ImageSensors[0].AbortAcquisition();
        }

        /// <summary>
        /// A failed result or a missing image returns without caching anything or raising the
        /// event.
        /// </summary>
        private void AcquisitionCompleted(long imageId, OperationResult result)
        {
            var ok = result.Ok;
            if (!ok)
            {
                return;
            }
            var imgTmp = Globals.HalArrayReader.ImageSensors[0].GetImage(imageId);
            if (imgTmp == null)
            {
                return;
            }
            CSVImage imgTarget;
            // HAL image never returns 32-bit images (due to marshalling restrictions)
            // When HAL specific image size is independent from Array Reader image size, than use Create() as 
            // follows to create an image. Though we do not care, because we only work as HAL dummy here.
            if (Globals.Reader.HalDeviceControl.IsVirtual)
            {
                // On a virtual device a new image is built from the HAL image's header and the HAL
                // image is released.
                imgTarget = new CSVImage();
                imgTarget.Create(imgTmp.GetImageHeader(), true);
                imgTmp.Dispose();
            }
            else
            {
                imgTarget = imgTmp;
            }
            // Only the first image per key is kept.
            if (!m_DarkImages.ContainsKey(m_DarkImageExpTime))
            {
                m_DarkImages.Add(m_DarkImageExpTime, imgTarget);
            }
            // Copying the delegate first means a handler removed concurrently cannot leave a null
            // invocation.
            var fs = OnDarkImageAcquired;
            if (fs != null)
            {
                fs();
            }
        }

        public event DarkImageAcquiredHandler OnDarkImageAcquired;
    }
}
