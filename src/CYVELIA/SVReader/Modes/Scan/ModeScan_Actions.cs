/*
 * Defines action objects, each an SVAction, that report the state of a scan job: its progress, an
 * intermediate result with images, the final result, an abort with no data, and an error with its
 * exception. Each stores the values its constructor receives and exposes them through getters
 * only.
 */
using System;
using CYVELIA.SVLib;
using CYVELIA.Imaging;
using System.Collections.Generic;

namespace CYVELIA.SVReader.Modes.Scan
{
  /// <summary>
  /// Progress can only be set by this constructor, and no range check is applied to it.
  /// </summary>
  internal class ActionScanJobProgress : SVAction
  {
    public double Progress { get; private set; }

    public ActionScanJobProgress(double progress)
    {
      this.Progress = progress;
    }
  }

  internal class ActionScanJobIntermediateResult : SVAction
  {
    private readonly ExperimentResult m_ExperimentResult;
    private readonly double m_dProgress;
    private readonly string m_JobID;
    /// <summary>
    /// The list is kept by reference, so later changes the caller makes to it show through
    /// ImageBuffers.
    /// </summary>
    private readonly List<SVImageBuffer> m_imageBuffers;

    public ActionScanJobIntermediateResult(string jobID, double dProgress, ExperimentResult experimentResult, List<SVImageBuffer> imageBuffers)
    {
      m_JobID = jobID;
      m_dProgress = dProgress;
      m_ExperimentResult = experimentResult;
      m_imageBuffers = imageBuffers;
    }

    public ExperimentResult Result
    {
      get { return m_ExperimentResult; }
    }

    public double Progress
    {
      get { return m_dProgress; }
    }

    public string JobID
    {
      get { return m_JobID; }
    }

    public List<SVImageBuffer> ImageBuffers
    {
      get { return m_imageBuffers; }
    }
  }

  internal class ActionScanJobFinished : SVAction
  {
    private readonly ScanJobResult m_Result;

    public ActionScanJobFinished(ScanJobResult result)
    {
      this.m_Result = result;
    }

    public ScanJobResult Result
    {
      get { return this.m_Result; }
    }
  }

  /// <summary>
  /// Carries no data; its type alone signals the abort.
  /// </summary>
  internal class ActionScanJobAborted : SVAction
  {
  }

  internal class ActionScanJobError : SVAction
  {
    private readonly string m_JobID;
    /// <summary>
    /// Holds the exception object itself, so its stack trace and inner exceptions stay available
    /// through Error.
    /// </summary>
    private readonly Exception m_Err;

    public ActionScanJobError(string jobID, Exception err)
    {
      this.m_JobID = jobID;
      this.m_Err = err;
    }

    public string JobID
    {
      get { return this.m_JobID; }
    }

    public Exception Error
    {
      get { return this.m_Err; }
    }
  }
}
