/*
 * Bundles the outcome of a reference-pattern search: the pattern, the microarray layout, the
 * system resolution in pixels per millimetre, and whether a pattern was found.
 */
using CYVELIA.ArrayReaderImaging.MicroArray;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn.ReferencePattern.Model
{
    internal class RefPatternResult
    {
        /// <summary>
        /// Arguments are stored unchanged with no validation, and the private setters keep them
        /// fixed after construction.
        /// </summary>
        public RefPatternResult(MicroArrayRefPattern2 refPattern, MicroArrayLayout microArrayLayout, double sysResPixPerMm, bool patternFound)
        {
            ReferencePattern = refPattern;
            MicroArrayLayout = microArrayLayout;
            SysResolutionPixPerMm = sysResPixPerMm;
            PatternFound = patternFound;
        }

        public MicroArrayRefPattern2 ReferencePattern { get; private set; }
        public MicroArrayLayout MicroArrayLayout { get; private set; }
        public double SysResolutionPixPerMm { get; private set; }
        public bool PatternFound { get; private set; }
    }

}
