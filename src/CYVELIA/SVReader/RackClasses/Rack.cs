/*
 * Loads a rack definition from an XML file, builds a grid of scan areas for every mount of a plate
 * holder, checks that grid and writes the definition back. The constructor reads the reference
 * position, the axis and validation flags and a RackConfiguration, then loads the plate holder and
 * the channel settings. It then derives the corrected reference position and fills
 * _mountScanAreas. Area IDs are a row letter plus a 1-based column number, and GetScanArea and
 * GetAreaIds turn them into row-major indexes into each mount's array. CheckMountScanAreas
 * rebuilds those arrays before it checks counts, overlap and each area's bounds, and Save,
 * Validate and GetScanArea call it first, so they throw when the layout is invalid.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CYVELIA.Lib.Logging;
using CYVELIA.SVLib;
using PlateHolder = CYVELIA.SVReader.PlateHolderClasses.PlateHolder;
using PlateHolderConfiguration = CYVELIA.SVReader.PlateHolderClasses.PlateHolderConfiguration;
using PlateHolderMount = CYVELIA.SVReader.PlateHolderClasses.PlateHolderMount;

namespace CYVELIA.SVReader.RackClasses
{
    public class Rack
    {
        #region fields

        /// <summary>
        /// Minimum digit count of the column number in area IDs; GetAreaId pads with leading zeros
        /// to this width.
        /// </summary>
        private readonly int _colDigits = 1;
        private readonly string _name;
        /// <summary>
        /// Reference X as read from the file; Save writes this raw value, while callers see
        /// _correctedRefPosXMm through RefPosXMm.
        /// </summary>
        private double _refPosXMm;
        private double _refPosYMm;
        /// <summary>
        /// Rack file version; "1" makes UnifyRackOrigin shift the reference by half an area. Save
        /// writes it back unchanged, so a reloaded file gets the same shift.
        /// </summary>
        private readonly string _version = "1";

        private double _refPosZMm;
        private readonly bool _bXAxisInverted;
        private readonly bool _bYAxisInverted;
        /// <summary>
        /// Key is the mount ID starting at 1; value is a row-major array of NofAreasX * NofAreasY
        /// areas, so area (row, col) sits at row * NofAreasX + col.
        /// </summary>
        private readonly Dictionary<int, RackScanArea[]> _mountScanAreas;
        private RackChannelSetting[] _rackChannelSettings;
        private readonly RackConfiguration _config;
        private PlateHolder _plateHolder;

        private readonly string _plateHolderFolder;

        /// <summary>
        /// Reference position returned by RefPosXMm and RefPosYMm, derived from the raw values by
        /// UnifyRackOrigin.
        /// </summary>
        private double _correctedRefPosXMm;
        private double _correctedRefPosYMm;
        private IScanAreaValidator _rackScanAreaValidator;
        /// <summary>
        /// When false, Validate skips the per-area validators, but CheckMountScanAreas still checks
        /// the area counts and the overlap.
        /// </summary>
        private readonly bool _bScanValidationActive;

        #endregion fields

        #region constructor

        public Rack(string plateName, string rackFilePath, string plateholderFolder, int colDigits, string plateHolder = null)
        {
            _name = plateName;
            _colDigits = colDigits;

            if (!File.Exists(rackFilePath)) throw new FileNotFoundException(rackFilePath);

            SVXMLConfigFile xmlFile = new SVXMLConfigFile(rackFilePath, "Rack");

            xmlFile.Read("Version", out _version, "1");

            xmlFile.XmlPath = "Reference";
            xmlFile.Read("RefPosXMm", out _refPosXMm);
            xmlFile.Read("RefPosYMm", out _refPosYMm);
            xmlFile.Read("RefPosZMm", out _refPosZMm, 2.4);
            xmlFile.Read("XAxisInverted", out _bXAxisInverted);
            xmlFile.Read("YAxisInverted", out _bYAxisInverted);
            xmlFile.Read("ScanAreaValidationActive", out _bScanValidationActive, true);

            // Default validator over a fixed 112 x 72 rectangle at the origin;
            // SetRackAreaValidator can replace it.
            _rackScanAreaValidator = new ScanAreaDefaultValidator(new RectangleF(0, 0, 112, 72));

            _config = new RackConfiguration(xmlFile);

            PlateHolderConfiguration.HolderTypeEnum holderType;
            // The argument overrides the configured holder type only if it parses as a
            // HolderTypeEnum name (case-sensitive); otherwise the type from the file stays.
            if (plateHolder != null && Enum.TryParse(plateHolder, out holderType))
                _config.PlateHolderConfiguration.HolderType = holderType;
            
            _plateHolderFolder = plateholderFolder;

            InitializePlateHolder();

            xmlFile.XmlPath = "Misc";
            xmlFile.XmlPath = "ChannelSettings";
            var names = xmlFile.GetChildNodeNames();
            // The array is sized by all child nodes, but only nodes starting with "ChannelSetting"
            // are filled. The array is trimmed to the filled slots afterwards.
            _rackChannelSettings = new RackChannelSetting[names.Length];
            var i = 0;
            foreach (var name in names)
            {
                if (!name.StartsWith("ChannelSetting")) continue;

                xmlFile.XmlPath = "ChannelSettings/" + name;
                _rackChannelSettings[i] = new RackChannelSetting(xmlFile);
                i++;
            }
            Array.Resize(ref _rackChannelSettings, i);
            // UnifyRackOrigin needs _version and the area size from _config, so it has to run
            // after both are read.
            UnifyRackOrigin();
            // The dictionary must exist before InitializeMountScanAreas, which clears it and
            // refills it.
            _mountScanAreas = new Dictionary<int, RackScanArea[]>();
            InitializeMountScanAreas();
        }

        #endregion constructor

        #region methods

        public void Save(string configFilePath)
        {
            // Runs first so that an invalid layout throws before anything is written to the file.
            CheckMountScanAreas();

            var xmlFile = new SVXMLConfigFile(configFilePath, "Rack", true);

            var childNodeNames = xmlFile.GetChildNodeNames();
            // Checked up front so that old ChannelSetting entries can be cleared before the
            // current ones are written.
            var channelSettingsExists = Array.Exists(childNodeNames, (item) => item == "ChannelSettings");

            xmlFile.Write("Version", _version);

            xmlFile.XmlPath = "Reference";
            xmlFile.Write("RefPosXMm", _refPosXMm);
            xmlFile.Write("RefPosYMm", _refPosYMm);
            xmlFile.Write("RefPosZMm", _refPosZMm);
            xmlFile.Write("XAxisInverted", _bXAxisInverted);
            xmlFile.Write("YAxisInverted", _bYAxisInverted);
            xmlFile.Write("ScanAreaValidationActive", _bScanValidationActive);

            xmlFile.XmlPath = "ChannelSettings";
            if (channelSettingsExists)
                xmlFile.ClearNode();

            var i = 0;
            foreach (var area in _rackChannelSettings)
            {
                // Nodes are renumbered from 1 by their position in the array, regardless of the
                // node names they were read from.
                xmlFile.XmlPath = "ChannelSettings/ChannelSetting" + (i + 1);
                _rackChannelSettings[i].Save(xmlFile);
                i++;
            }

            _config.Save(xmlFile);
        }

        /// <summary>
        /// Replaces the validator for all later checks. A full check runs only when validation is
        /// active in the rack file and validate is true, and that check can throw.
        /// </summary>
        public void SetRackAreaValidator(IScanAreaValidator validator,  bool validate)
        {
            _rackScanAreaValidator = validator;

            if (!_bScanValidationActive) return;
            // do Validation here
            if (validate)
                CheckMountScanAreas();
        }

        private void InitializePlateHolder()
        {
            // The enum name serves as the plate holder name and also selects its file in
            // _plateHolderFolder.
            var plateHolderTypeStr = _config.PlateHolderConfiguration.HolderType.ToString();

            _plateHolder = new PlateHolder(plateHolderTypeStr,
                new DataLayerFiles.PlateHolderFile(_plateHolderFolder, plateHolderTypeStr).FilePath);
        }

        private void InitializeMountScanAreas()
        {
            // Reloading picks up a changed HolderType, so the mount count and the mount regions
            // match the current configuration.
            InitializePlateHolder();
            _mountScanAreas.Clear();
            // Keys run from 1 to the mount count; the fill below indexes by mount.ID, so every
            // mount ID has to be one of these keys.
            for (var mountId = 1; mountId <= _plateHolder.Mounts.Count(); mountId++)
                _mountScanAreas.Add(mountId,
                    new RackScanArea[_config.RackLayout.NofAreasX*_config.RackLayout.NofAreasY]);

            for (var rowIdx = 0; rowIdx < _config.RackLayout.NofAreasY; rowIdx++)
                for (var colIdx = 0; colIdx < _config.RackLayout.NofAreasX; colIdx++)
                {
                    var areaId = GetAreaId(rowIdx, colIdx);
                    // colIdx goes into CalcMountScanArea's first index, which is scaled by
                    // AreaDistXMm, so columns advance along X and rows along Y.
                    foreach (var mount in _plateHolder.Mounts)
                        _mountScanAreas[mount.ID][rowIdx*_config.RackLayout.NofAreasX + colIdx] = CalcMountScanArea(mount, areaId, colIdx, rowIdx);
                }
        }

        /// <summary>
        /// Throws on the first problem: counts outside 1..100, a failed rebuild, neighbouring areas
        /// that overlap, then the per-area checks in Validate. It also rebuilds _mountScanAreas, so
        /// callers then read areas built from the current configuration.
        /// </summary>
        private void CheckMountScanAreas()
        {
            // check for max nof scan areas to run validation on
            if (_config.RackLayout.NofAreasX < 1 || _config.RackLayout.NofAreasY < 1)
                throw new Exception("At least one scan area per direction has to be defined.");

            if (_config.RackLayout.NofAreasX > 100 || _config.RackLayout.NofAreasY > 100)
                throw new Exception("Too many areas (only 100 per direction allowed). Try reducing the numbers of areas.");

            // Any rebuild error is logged with its details and replaced by a general message.
            try
            {
                InitializeMountScanAreas();
            }
            catch (Exception ex)
            {
                SVLogger.Warn("Exception InitializeMountScanAreas", ex);
                throw new Exception("Could not initialize mount scan areas, wrong input parameters.");
            }

            // Circles use the diameter in both directions; every other area type uses the
            // rectangle sizes.
            var xSize = (int) _config.RackLayout.AreaType == (int) RackLayout.AreaTypeEnum.Circle ? _config.RackLayout.AreaDiameterMm : _config.RackLayout.AreaSizeXMm;
            var ySize = (int) _config.RackLayout.AreaType == (int) RackLayout.AreaTypeEnum.Circle ? _config.RackLayout.AreaDiameterMm : _config.RackLayout.AreaSizeYMm;

            if (_config.RackLayout.NofAreasX == 0 || _config.RackLayout.NofAreasY == 0)
                throw new Exception("At least one scan area must be defined.");

            // Overlap only counts with two or more areas on an axis. For example, a 6 mm diameter
            // with a 5 mm center distance reports an overlap of 1 mm, with "X" as the axis.
            if (_config.RackLayout.NofAreasX > 1 && _config.RackLayout.AreaDistXMm < xSize)
                throw new RackAreaException(String.Format("The scan areas overlap by {0}mm in X direction.", xSize - _config.RackLayout.AreaDistXMm),
                    "X");

            if (_config.RackLayout.NofAreasY > 1 && _config.RackLayout.AreaDistYMm < ySize)
                throw new RackAreaException(String.Format("The scan areas overlap by {0}mm in Y direction.", ySize - _config.RackLayout.AreaDistYMm),
                    "Y");

            // last row and col
            var i = _config.RackLayout.NofAreasX - 1;
            // i is the last column index and j the last row index, matching the x and y parameters
            // of Validate.
            var j = _config.RackLayout.NofAreasY - 1;

            // Validate areas from outside to center. inner most areas are validated from all adjacent sides.
            for (var row = 0; row <= Math.Ceiling(i / 2.0); row++)
            {
                for (var col = 0; col <= Math.Ceiling(j / 2.0); col++)
                {
                    // Four passes: x from 0 to ceil(i/2) and from i down to floor(i/2), each
                    // crossed with y from 0 to ceil(j/2) and from j down to floor(j/2), with the
                    // checkLower flags true for the low-index halves. With 5 columns (i = 4) x
                    // runs 0,1,2 and then 4,3,2, so column 2 is checked with both flag values.
                    Validate(row, col, true, true);
                }

                for (var col = j; col >= Math.Floor(j / 2.0); col--)
                {
                    Validate(row, col, true, false);
                }
            }

            // From the last column back to the middle, so the middle column or columns are visited
            // by both outer loops.
            for (var row = i; row >= Math.Floor(i / 2.0); row--)
            {
                for (var col = 0; col <= Math.Ceiling(j / 2.0); col++)
                {
                    Validate(row, col, false, true);
                }

                for (var col = j; col >= Math.Floor(j / 2.0); col--)
                {
                    Validate(row, col, false, false);
                }
            }
        }

        /// <summary>
        /// x is the column and y the row, because GetAreaId takes the row first. Returns at once
        /// when scan validation is turned off in the rack file.
        /// </summary>
        private void Validate(int x, int y, bool checkLowerX, bool checkLowerY)
        {
            if (!_bScanValidationActive)
                return;

            var areaId = GetAreaId(y, x);

            foreach (var mount in _plateHolder.Mounts)
            {
                // Area positions are relative to the mount; adding the mount region's left and top
                // moves the rectangle into plate holder coordinates before both validators see it.
                // Only this local rectangle changes.
                var validationScanArea = CalcMountScanArea(mount, areaId, x, y).AreaMm;
                validationScanArea.X += mount.Region.Left;
                validationScanArea.Y += mount.Region.Top;
                _rackScanAreaValidator.Validate(areaId, validationScanArea, checkLowerX, checkLowerY);
                // Also checks the area against the mount's own region, whichever validator is set.
                ScanAreaValidator.Validate(areaId, validationScanArea, mount.Region, checkLowerX, checkLowerY);
            }
        }

        /// <summary>
        /// Top-left is index * center distance + offset on each axis; the first index scales X and
        /// the second Y. For example, first index 2, AreaDistXMm 9 and OffsetXMm 14 give X = 32.
        /// The mount only goes into the result and does not change the position.
        /// </summary>
        private RackScanArea CalcMountScanArea(PlateHolderMount mount, string areaId, int row, int col)
        {
            var leftTopPosMm = new PointF((float) (row*_config.RackLayout.AreaDistXMm + _config.RackLayout.OffsetXMm),
                (float) (col*_config.RackLayout.AreaDistYMm + _config.RackLayout.OffsetYMm));
            SizeF areaSize; 

            if (_config.RackLayout.AreaType == RackLayout.AreaTypeEnum.Circle)
                areaSize = new SizeF((float) _config.RackLayout.AreaDiameterMm, (float) _config.RackLayout.AreaDiameterMm);
            else
                areaSize = new SizeF((float) _config.RackLayout.AreaSizeXMm, (float) _config.RackLayout.AreaSizeYMm);

            var areaMm = new RectangleF(leftTopPosMm.X, leftTopPosMm.Y, areaSize.Width, areaSize.Height);
            return new RackScanArea(areaId, mount, areaMm, _config.FlipConfig, _config.RackLayout.OffsetZMm, false, _config.RackLayout.AreaType);
        }

        /// <summary>
        /// Row letter counts from 'A', and the 1-based column is zero-padded to _colDigits digits,
        /// e.g. row 1, col 4 with 2 digits gives "B05".
        /// </summary>
        private string GetAreaId(int row, int col)
        {
            var r = (char) ('A' + row);
            var digitString = new string('0', _colDigits);
            return r + (col + 1).ToString(digitString);
        }

        #endregion methods

        #region properties

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns the corrected reference, not the value stored in the file.
        /// </summary>
        public double RefPosXMm
        {
            get { return _correctedRefPosXMm; }
            set
            {
                // The raw value moves by the same delta, so the offset from UnifyRackOrigin is
                // kept: raw 10 and corrected 7, then setting 8 gives raw 11.
                _refPosXMm += value - _correctedRefPosXMm;
                _correctedRefPosXMm = value;
            }
        }

        public double RefPosYMm
        {
            get { return _correctedRefPosYMm; }
            set
            {
                _refPosYMm += value - _correctedRefPosYMm;
                _correctedRefPosYMm = value;
            }
        }

        public double RefPosZMm
        {
            get { return _refPosZMm; }
            set
            {
                _refPosZMm = value;
            }
        }

        public RackConfiguration Config
        {
            get { return _config; }
        }

        /// <summary>
        /// Counts the mounts of the loaded plate holder, which every area rebuild reloads.
        /// </summary>
        public int NofMounts
        {
            get { return _plateHolder.Mounts.Count(); }
        }

        public string PlateHolderName
        {
            get { return _plateHolder.Name; }
        }
     
        /// <summary>
        /// Public entry to the full layout check; throws on the first problem found.
        /// </summary>
        public void Validate()
        {
            CheckMountScanAreas();
        }

        public RackChannelSetting[] RackChannelSettings
        {
            get { return _rackChannelSettings; }
            set { _rackChannelSettings = value; }
        }

        /// <summary>
        /// Accepts IDs in any case and with surrounding spaces. It rebuilds and checks all areas on
        /// every call, so an invalid layout throws here too, and an unknown mountId fails in the
        /// dictionary lookup.
        /// </summary>
        public RackScanArea GetScanArea(string areaId, int mountId)
        {
            areaId = areaId.Trim().ToUpper();

            RackScanArea area = null;
            CheckMountScanAreas();

            int row, col;

            // A row beyond the grid or a column number outside 1..NofAreasX already throws inside
            // ParseAreaId.
            ParseAreaId(areaId, out row, out col);

            if (row < _config.RackLayout.NofAreasY && col < _config.RackLayout.NofAreasX)
                area = _mountScanAreas[mountId][row*_config.RackLayout.NofAreasX + col];

            if (area == null)
                throw new Exception("Invalid Area ID: " + areaId);

            return area;
        }

        /// <summary>
        /// Builds the padded ID and takes the string path, so the same checks apply.
        /// </summary>
        public RackScanArea GetScanArea(int row, int column, int mountId)
        {
            return GetScanArea(GetAreaId(row, column), mountId);
        }

        /// <summary>
        /// The first character is the row letter and the rest the 1-based column, so "C12" gives
        /// row 2, col 11, and "B05" still parses. Throws when the ID is shorter than two
        /// characters, the column is not numeric, or either index falls outside the grid.
        /// </summary>
        private void ParseAreaId(string areaId, out int row, out int col)
        {
            if (areaId.Length < 2)
                throw new Exception("invalid Well-ID: " + areaId);
            row = areaId[0] - 'A';
            if (!int.TryParse(areaId.Substring(1), out col))
                throw new Exception("invalid Area Id: " + areaId);
            col = col - 1;
            if (row < 0 || row >= _config.RackLayout.NofAreasY)
                throw new Exception("Area-ID out of range: " + areaId);
            if (col < 0 || col >= _config.RackLayout.NofAreasX)
                throw new Exception("Area-ID out of range: " + areaId);
        }

        /// <summary>
        /// Reads the stored areas of mountId without rebuilding them. "*" gives all areas row by
        /// row, "B*" all of row B, "*3" all of column 3, and anything else a single checked ID. For
        /// example, "*3" on a 4 x 2 grid reads indexes 2 and 6, giving A3 and B3 with one column
        /// digit.
        /// </summary>
        public string[] GetAreaIds(string areaSpec, int mountId = 1)
        {
            areaSpec = areaSpec.Trim().ToUpper();
            string[] ids = null;
            if (areaSpec.Length == 1 && areaSpec == "*")
            {
                ids = new string[_mountScanAreas[mountId].Length];
                for (var i = 0; i < _mountScanAreas[mountId].Length; i++)
                    ids[i] = _mountScanAreas[mountId][i].AreaId;
            }
            else if (areaSpec.Length == 2 && areaSpec[1] == '*')
            {
                ids = new string[_config.RackLayout.NofAreasX];
                var areaRow = (int) areaSpec[0] - 'A';
                for (var i = 0; i < _config.RackLayout.NofAreasX; i++)
                    ids[i] = _mountScanAreas[mountId][areaRow*_config.RackLayout.NofAreasX + i].AreaId;
            }
            else if (areaSpec.Length >= 2 && areaSpec[0] == '*')
            {
                ids = new string[_config.RackLayout.NofAreasY];
                var areaCol = int.Parse(areaSpec.Substring(1)) - 1;
                for (var i = 0; i < _config.RackLayout.NofAreasY; i++)
                    ids[i] = _mountScanAreas[mountId][i*_config.RackLayout.NofAreasX + areaCol].AreaId;
            }
            else if (areaSpec.Length >= 2)
            {
                // Parse errors are swallowed here; ids stays null, and the general invalid-spec
                // exception below is thrown instead.
                try
                {
                    int area_r, area_c;
                    ParseAreaId(areaSpec, out area_r, out area_c);

                    if (area_r < _config.RackLayout.NofAreasY && area_c < _config.RackLayout.NofAreasX)
                    {
                        ids = new string[1];
                        ids[0] = _mountScanAreas[mountId][area_r*_config.RackLayout.NofAreasX + area_c].AreaId;
                    }
                }
                catch (Exception)
                {
                }
            }

            if (ids == null)
                throw new Exception("Invalid well spec: " + areaSpec);
            return ids;
        }

        /// <summary>
        /// Unify the Rack RefPosX, RefPosY to Rack Origin regardless of the new key name, to ensure identical behavior
        /// with historical rack files.
        /// </summary>
        private void UnifyRackOrigin()
        {
            SizeF areaSize = new SizeF();
            if (_config.RackLayout.AreaType == RackLayout.AreaTypeEnum.Circle)
                areaSize = new SizeF((float) _config.RackLayout.AreaDiameterMm, (float) _config.RackLayout.AreaDiameterMm);
            else
                areaSize = new SizeF((float) _config.RackLayout.AreaSizeXMm, (float) _config.RackLayout.AreaSizeYMm);
                
            // For version "1" with a 6 mm wide area, raw X 10 becomes 7, or 13 when the X axis is
            // inverted. Any other version uses the raw values.
            if (_version == "1")
            {
                _correctedRefPosXMm = _refPosXMm + (_bXAxisInverted ? areaSize.Width / 2 : -areaSize.Width / 2);
                _correctedRefPosYMm = _refPosYMm + (_bYAxisInverted ? areaSize.Height / 2 : -areaSize.Height / 2);
            }
            else
            {
                _correctedRefPosXMm = _refPosXMm;
                _correctedRefPosYMm = _refPosYMm;
            }
        }


        #endregion properties
    }
}
