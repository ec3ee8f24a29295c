/*
 * Holds the result of a reference pattern search: the pattern, the array layout, the system
 * resolution in pixels per mm and whether the pattern was found. The constructor sets all four,
 * and nothing in this class changes them afterwards.
 */
using CYVELIA.ArrayReaderImaging.MicroArray;

namespace CYVELIA.SVReader.Modes.TeachIn.AssayTeachIn {
    class SVRefPatternResult : RefPatternResult {
        public SVRefPatternResult(MicroArrayRefPattern2 refPattern, MicroArrayLayout microArrayLayout, double sysResPixPerMm, bool patternFound) {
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
