using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVELIA.ArrayReaderImaging.MicroArray;
using CYVELIA.SVLib.Import;
using CYVELIA.SVLib.Import.GAL;
using CYVELIA.SVReader.DataLayer;
using CYVELIA.SVReader.Interfaces;
using CYVELIA.SVReader.Utils;
using CYVELIA.SVReader.Utils.Mode;

namespace CYVELIA.SVReader.Modes.Import
{
    /// <summary>
    /// The GAL file import: ImportStartGUI selects a GAL file (step NONE), which 049's parser
    /// reads; the GAL_PARAMETER step asks for the GalImportParameters; the import copies the
    /// template assay under the new name and writes the chosen block's layout and spots into its
    /// micro array file (step FINISHED). Cancel aborts, accept on the last page finishes.
    /// </summary>
    public class ImportStart : IMode
    {
        private DataLayer2 _dataLayer;
        private ImportStartGUI _gui;
        private GALData _galData;

        public event EventHandler<ModeAbortedEventArgs> OnAborted;
        public event EventHandler<ModeFinishedEventArgs> OnFinished;
        public event EventHandler<ModeErrorEventArgs> OnError;

        public eImportSteps Step { get; private set; }

        public Type GUIType
        {
            get { return typeof(ImportStartGUI); }
        }

        public void Init()
        {
            Step = eImportSteps.NONE;
            _galData = null;
        }

        public void Start(ModeParams modeParams, Control gui)
        {
            _dataLayer = modeParams.DataLayer;
            _gui = gui as ImportStartGUI;
            if (_gui != null)
            {
                _gui.Finished += Gui_Finished;
                _gui.Aborted += Gui_Aborted;
                _gui.InvokeIfRequired(() => _gui.Init(this));
            }
        }

        /// <summary>
        /// Reads the GAL file and proposes the parameters: its name as the assay name, the first
        /// assay as template, the first block with its spacing (GAL: micrometres).
        /// </summary>
        public GalImportParameters ReadFile(string galFile)
        {
            using (var reader = new StreamReader(galFile))
            {
                _galData = new Parser().Read(reader);
            }
            List<string> assays = _dataLayer.AssayGetAll().Select(a => a.Name).ToList();
            List<int> blocks = _galData.Blocks.Select(b => b.Number).OrderBy(n => n).ToList();
            var parameters = new GalImportParameters(assays, blocks.Any() ? blocks : new List<int> { 0 })
            {
                AssayName = Path.GetFileNameWithoutExtension(galFile),
                TemplateAssay = assays.FirstOrDefault(),
                Block = blocks.Any() ? blocks[0] : 0,
                SpotDistMmX = 0.2,
                SpotDistMmY = 0.2
            };
            Block block = _galData.Blocks.FirstOrDefault(b => b.Number == parameters.Block);
            if (block != null)
            {
                parameters.SpotDistMmX = block.XSpacing / 1000.0;
                parameters.SpotDistMmY = block.YSpacing / 1000.0;
            }
            Step = eImportSteps.GAL_PARAMETER;
            return parameters;
        }

        /// <summary>
        /// Creates the assay: a copy of the template whose micro array has the block's columns and
        /// rows and one spot (number, id, name) for each GAL entry of the block, numbered row by
        /// row from 1 as the analysis numbers its spots.
        /// </summary>
        public DataLayer2.Assay Import(GalImportParameters parameters)
        {
            if (Step != eImportSteps.GAL_PARAMETER)
            {
                throw new InvalidOperationException("No GAL file read.");
            }
            if (string.IsNullOrWhiteSpace(parameters.AssayName) || string.IsNullOrEmpty(parameters.TemplateAssay))
            {
                throw new ImportException("The assay name and the template assay must be given.");
            }
            Block block = _galData.Blocks.FirstOrDefault(b => b.Number == parameters.Block);
            if (block == null && _galData.Blocks.Any())
            {
                throw new ImportException(String.Format("Block {0} is not defined in the GAL file.", parameters.Block));
            }
            List<Entry> entries = _galData.Entries.Where(e => e.Block == block).ToList();
            if (!entries.Any())
            {
                throw new ImportException(String.Format("The GAL file has no spots in block {0}.", parameters.Block));
            }

            _dataLayer.AssayCopy(parameters.TemplateAssay, parameters.AssayName);
            DataLayer2.Assay assay = _dataLayer.AssayGet(parameters.AssayName);
            var microArray = new MicroArray(assay.ArrayFilePath);
            MicroArrayLayout layout = microArray.Layout;
            layout.NofSpotsX = Math.Max(block != null ? block.XFeatures : 0, entries.Max(e => e.Column));
            layout.NofSpotsY = Math.Max(block != null ? block.YFeatures : 0, entries.Max(e => e.Row));
            layout.SpotDistMmX = parameters.SpotDistMmX;
            layout.SpotDistMmY = parameters.SpotDistMmY;
            layout.Save();

            microArray.Spots.List.Clear();
            foreach (Entry entry in entries.OrderBy(e => e.Row).ThenBy(e => e.Column))
            {
                microArray.Spots.List.Add(new Spot
                {
                    Number = (entry.Row - 1) * layout.NofSpotsX + entry.Column,
                    Id = entry.Id,
                    Name = entry.Name
                });
            }
            microArray.Spots.Save();
            Step = eImportSteps.FINISHED;
            return assay;
        }

        /// <summary>
        /// Back from the parameters to the file selection.
        /// </summary>
        public void Back()
        {
            Init();
        }

        /// <summary>
        /// The text of an import error: the parser's message with the messages of its causes (the
        /// ImportException of a malformed header is the cause of its FileFormatException).
        /// </summary>
        public static string ErrorText(Exception error)
        {
            var texts = new List<string>();
            for (Exception ex = error; ex != null; ex = ex.InnerException)
            {
                texts.Add(ex.Message);
            }
            return string.Join(Environment.NewLine, texts);
        }

        public void Abort()
        {
            var handler = OnAborted;
            if (handler != null) handler(this, new ModeAbortedEventArgs());
        }

        public void Dispose()
        {
            if (_gui != null)
            {
                _gui.Finished -= Gui_Finished;
                _gui.Aborted -= Gui_Aborted;
                _gui = null;
            }
        }

        private void Gui_Finished(object sender, ModeFinishedEventArgs e)
        {
            var handler = OnFinished;
            if (handler != null) handler(this, e);
        }

        private void Gui_Aborted(object sender, ModeAbortedEventArgs e)
        {
            Abort();
        }
    }
}
