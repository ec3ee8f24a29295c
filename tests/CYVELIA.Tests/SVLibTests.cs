/*
 * Unit tests for SVLib's building blocks, each fixture standing alone: 2D matrix composition and
 * inversion, state-machine dispatch by action type and state, error hand-back and stop handling of
 * a queued worker thread, an XML config file written and read back, and the GAL array-list parser.
 * Only the config test touches the disk; its temporary file is deleted in a finally block. The
 * parser tests feed text through an in-memory stream.
 */
using System;
using System.IO;
using System.Threading;
using CYVELIA.SVLib;
using CYVELIA.SVLib.Import;
using CYVELIA.SVLib.Import.GAL;
using NUnit.Framework;

namespace CYVELIA.Tests
{
    [TestFixture]
    public class SVMatrix2DTests
    {
        /// <summary>
        /// Multiply applies the argument first. (1,0) rotated 90° gives (0,1), scaled by 2 gives
        /// (0,2), then translated by (10,5) gives (10,7). Translating first would give (-10,22).
        /// </summary>
        [Test]
        public void MultiplyAppliesTheArgumentFirstAndInversUndoesIt()
        {
            // translate(10, 5) o rotate(90 deg about the origin, scale 2)
            var m = new SVMatrix2D(new SVVec2D(10, 5)).Multiply(new SVMatrix2D(new SVVec2D(), 90, 2));
            var p = m.Transform(new SVVec2D(1, 0));
            Assert.AreEqual(10, p.X, 1e-9);
            Assert.AreEqual(7, p.Y, 1e-9);

            // Invers maps (10,7) back to (1,0), so it inverts the whole product and not just one
            // factor.
            var back = m.Invers.Transform(p);
            Assert.AreEqual(1, back.X, 1e-9);
            Assert.AreEqual(0, back.Y, 1e-9);
        }

        [Test]
        public void RotationAboutACenterKeepsTheCenter()
        {
            // The vector passed to the constructor acts as the fixed point: rotating by 37° and
            // scaling by 1.5 leave (3,4) where it was.
            var center = new SVVec2D(3, 4);
            var c = new SVMatrix2D(center, 37, 1.5).Transform(center);
            Assert.AreEqual(3, c.X, 1e-9);
            Assert.AreEqual(4, c.Y, 1e-9);
            // the point operations turn the same way as the matrix
            var r = SVPointOperations.Rotate(center, new SVVec2D(4, 4), 90);
            Assert.AreEqual(3, r.X, 1e-9);
            Assert.AreEqual(5, r.Y, 1e-9);
            Assert.AreEqual(90, SVPointOperations.AnglePt2PtDeg(center, r), 1e-9);
        }

        [Test]
        public void SingularMatrixHasNoInverse()
        {
            // A scale of 0 zeroes the linear part, so the determinant is 0. Invers throws
            // SVLibException rather than returning a matrix.
            Assert.Throws<SVLibException>(() => { var i = new SVMatrix2D(new SVVec2D(), 0, 0).Invers; });
        }
    }

    [TestFixture]
    public class SVStateMachineTests
    {
        /// <summary>
        /// ActionDerived inherits from ActionBase; ActionOther shares only SVAction with them.
        /// </summary>
        class ActionBase : SVAction { }
        class ActionDerived : ActionBase { }
        class ActionOther : SVAction { }

        [Test]
        public void DispatchFollowsTheBaseTypesAndPrefersTheState()
        {
            // The machine has two states, indices 0 and 1. One handler is bound to state 0 and
            // ActionBase; the other has no state and takes SVAction.
            var sm = new SVStateMachine(2);
            string called = null;
            sm.AddHandler(0, typeof(ActionBase), a => { called = "state0-base"; return true; });
            sm.AddHandler(typeof(SVAction), a => { called = "all"; return true; });

            // ActionDerived has no handler of its own. Dispatch walks up to ActionBase and finds
            // state 0's handler before the state-free SVAction one.
            Assert.IsTrue(sm.DoWork(0, new ActionDerived()));
            Assert.AreEqual("state0-base", called);

            // State 1 has no handler, so the same action falls through to the state-free handler
            // for SVAction.
            sm.DoWork(1, new ActionDerived());
            Assert.AreEqual("all", called);
        }

        [Test]
        public void AnActionWithNoHandlerIsDropped()
        {
            var sm = new SVStateMachine(1);
            sm.AddHandler(0, typeof(ActionBase), a => true);
            // ActionOther is no ActionBase and nothing is registered for SVAction, so DoWork finds
            // no handler and returns false.
            Assert.IsFalse(sm.DoWork(0, new ActionOther()));
        }
    }

    [TestFixture]
    public class SVQueuedThreadTests
    {
        class Worker : SVQueuedThread
        {
            public bool StopSeen;

            protected override void DoWork(SVAction action)
            {
                // The stop action only sets a flag. Any blocking action gets a ResponseError
                // naming the worker thread, so the error is created on that thread and not on the
                // caller's.
                if (action is SVActionThreadStop)
                    StopSeen = true;
                else if (action.IsBlocking())
                    action.ResponseError = new InvalidOperationException("failed on " + Thread.CurrentThread.Name);
            }
        }

        [Test]
        public void TriggerAndWaitRethrowsTheResponseErrorAndStopIsHandled()
        {
            var w = new Worker();
            w.Start(ThreadPriority.Normal);
            // TriggerAndWait blocks until the worker has handled the action, then rethrows its
            // ResponseError on the calling thread. The message check expects the worker thread's
            // name to contain "Worker".
            var ex = Assert.Throws<InvalidOperationException>(() => w.TriggerAndWait(new SVAction()));
            StringAssert.Contains("Worker", ex.Message);
            // Stop delivers SVActionThreadStop through DoWork before the thread ends, so StopSeen
            // is set by the time Stop returns.
            w.Stop(5000);
            Assert.IsTrue(w.StopSeen);
        }
    }

    [TestFixture]
    public class SVXMLConfigFileTests
    {
        [Test]
        public void WrittenValuesReadBack()
        {
            // A GUID name keeps parallel or repeated runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".svcfg");
            // The starting file has no Lens element, and its Exposure value 10 is not the one read
            // back later.
            File.WriteAllText(file, "<Config><Camera Exposure=\"10\" /></Config>");
            try
            {
                // A second instance re-reads the file, so 25.5 must have been saved to disk under
                // Camera/Lens. Gain was never written, so reading it throws
                // SVXMLConfigFileException.
                var cfg = new SVXMLConfigFile(file, "Config") { XmlPath = "Camera/Lens" };
                cfg.Write("Exposure", 25.5);
                var again = new SVXMLConfigFile(file, "Config") { XmlPath = "Camera/Lens" };
                Assert.AreEqual(25.5, again.Read<double>("Exposure"));
                Assert.Throws<SVXMLConfigFileException>(() => again.Read<double>("Gain"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    [TestFixture]
    public class GalParserTests
    {
        /// <summary>
        /// An ATF header declaring 3 header records and 5 columns (Block, Column, Row, Name, ID),
        /// with BlockCount=1 and a definition for block 1 only.
        /// </summary>
        const string Header = "ATF\t1\n3\t5\nType=GenePix ArrayList V1.0\nBlockCount=1\nBlock1=100, 200, 50, 2, 100, 2, 100\n" +
                              "Block\tColumn\tRow\tName\tID\n";

        /// <summary>
        /// The text is wrapped in an ASCII memory stream, so the parser reads it exactly as it
        /// reads a file.
        /// </summary>
        static GALData Parse(string text)
        {
            using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text))))
                return new Parser().Read(reader);
        }

        [Test]
        public void RejectsAMalformedFile()
        {
            // Text without the ATF header fails as a file format error. A spot in block 2, which
            // the header never defines, passes the format check and fails as an import error.
            Assert.Throws<FileFormatException>(() => Parse("not a gal file\n"));
            Assert.Throws<ImportException>(() => Parse(Header + "2\t1\t1\tSpotA\tID-1\n"));
        }

        [Test]
        public void ReadsEmptySpotsWithoutNameAndId()
        {
            // The second row leaves Name and ID empty. It still becomes an entry, with empty
            // strings rather than null.
            GALData data = Parse(Header + "1\t1\t1\tSpotA\tID-1\n1\t2\t1\t\t\n");
            Assert.AreEqual(2, data.Entries.Count);
            Assert.AreEqual(2, data.Entries[1].Column);
            Assert.AreEqual("", data.Entries[1].Name);
            Assert.AreEqual("", data.Entries[1].Id);
        }
    }
}
