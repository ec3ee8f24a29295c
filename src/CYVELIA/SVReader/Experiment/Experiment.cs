/*
 * Defines three SVLib.SVAction subclasses that carry experiment outcomes as payloads. One reports
 * that images were acquired for an experiment ID. One carries the finished ExperimentResult
 * together with its image buffers. One pairs an experiment ID with the exception that ended it.
 * Each stores its constructor arguments unchanged and exposes them only through getters, so a
 * handler reads exactly what the sender passed.
 */
using System;
using System.Collections.Generic;
using CYVELIA.SVReader.Modes.TeachIn;
using CYVELIA.LORROLIO;
using CYVELIA.Imaging;
using CYVELIA.Lib.Logging;

namespace CYVELIA.SVReader.Experiment
{
    internal class ActionExperimentImagesAcquired : SVLib.SVAction
    {
        private readonly String m_ExperimentID;
        public ActionExperimentImagesAcquired(String experimentID)
        {
            this.m_ExperimentID = experimentID;
        }
        public String ExperimentID
        {
            get
            {
                return this.m_ExperimentID;
            }
        }
    }

    internal class ActionExperimentFinished : SVLib.SVAction
    {
        private ExperimentResult m_Result;
        /// <summary>
        /// The list reference is stored as given, not copied, so any later change the caller makes
        /// to that list shows through ImageBuffers.
        /// </summary>
        private List<SVImageBuffer> m_imageBuffers;
        public ActionExperimentFinished(ExperimentResult result,List<SVImageBuffer> imageBuffers)
        {
            this.m_Result = result;
            this.m_imageBuffers = imageBuffers;
        }

        public ExperimentResult Result
        {
            get
            {
                return this.m_Result;
            }
        }
        public List<SVImageBuffer> ImageBuffers
        {
            get { return m_imageBuffers; }
        }
    }

    internal class ActionExperimentError : SVLib.SVAction
    {
        private readonly String m_ExperimentID;
        private readonly Exception m_Err;
        public ActionExperimentError(String experimentID, Exception err)
        {
            this.m_ExperimentID = experimentID;
            this.m_Err = err;
        }
        public String ExperimentID
        {
            get
            {
                return this.m_ExperimentID;
            }
        }
        public Exception Error
        {
            get
            {
                return this.m_Err;
            }
        }
    }
}
