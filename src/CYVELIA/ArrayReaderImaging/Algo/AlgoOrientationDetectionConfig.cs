/*
 * Loads the orientation detection settings from an XML configuration file, keeps them in fields
 * and in one dictionary, and writes them back on Save. The file constructor reads the Settings
 * group first and then every attribute of the DebugSettings group. Before each group it points the
 * XmlPath of the file object at that group. The four general integers in SettingNames and all
 * debug values share the dictionary under lowercase keys, and debug keys also carry a prefix. The
 * blob method list is stored in XML as a comma-separated string and is converted on load and on
 * save.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using CYVELIA.SVLib;
using CYVELIA.SVCARCommon;
using System.ComponentModel;
#endregion

namespace CYVELIA.ArrayReaderImaging.Algo
{
	public class AlgoOrientationDetectionConfig
	{
		#region Member variables
		/// <summary>
		/// XML Reader
		/// </summary>
		private readonly SVXMLConfigFile _xmlFile;
		/// <summary>
		/// Root element for every group this class reads and writes; only the file constructor sets
		/// it, so it stays null after the parameterless constructor.
		/// </summary>
		private readonly string _xmlPath;

		/// <summary>
		/// Indicates whether the algorithm is selected and to be executed or not.
		/// </summary>
		private bool _active;

		/// <summary>
		/// These are local variables of the settings. If a setting is added to the XML configuration, a corresponding entry here must be created.
		/// </summary>
		private List<BlobMethod> _blobMethods;
		
		// Hough circle detection settings
		private bool _houghCircleSensitivitySliderUsed;
		private int _houghCircleSensitivitySlider;
		private double _houghCircleGamma;
		private double _houghCircleScale;
		private int _houghCircleMinDist;
		private int _houghCircleCannyThresh;
		private int _houghCircleAccumThresh;
		private int _houghCircleMinRadius;
		private int _houghCircleMaxRadius;
		private int _houghCircleSmoothRadius;
		private int _houghCircleDilationRadius;
		
		// Other general settings
		private string _refPatFittingMethod;
		/// <summary>
		/// Read and written under the XML name AdvancedMaxMissingSpots and exposed as
		/// AdvancedMatchingMaxMissingSpots.
		/// </summary>
		private int _advancedMaxMissingSpot;
		
		// General and debug settings
		private readonly Dictionary<string, int> _settings;
		// The general settings that the constructor reads and Save writes
		private static readonly string[] SettingNames = { "BinThresholdPercent",
			"JoinRadius",
			"OpeningNeighborhoodSizeXY",
			"BlobAreaMin",
		};
		/// <summary>
		/// Put in front of lowercase debug attribute names so they cannot collide with the general
		/// keys in the same dictionary; e.g. a debug attribute Level is stored as debug_level.
		/// </summary>
		private readonly string _internalDebugPrefix = "debug_";
		#endregion
		
		/// <summary>
		/// Leaves no XML file and no blob method list. With this constructor, BlobMethods must be
		/// assigned before the blob method helpers are used, and GetSetting throws
		/// KeyNotFoundException for a name until SetSetting has stored it.
		/// </summary>
		public AlgoOrientationDetectionConfig()
		{
			_active = true;
  			_settings = new Dictionary<string, int>();
		}
		
		public AlgoOrientationDetectionConfig(SVXMLConfigFile xmlFile)
			:this()
		{
			_xmlFile = xmlFile;
			_xmlPath = "OrientationDetection";

			// Load settings values
			try {
				// Every Read resolves its name relative to XmlPath on the file object, so the path
				// is set to the Settings group before any read.
				_xmlFile.XmlPath = _xmlPath + "/Settings";
				_xmlFile.Read("Active", out _active, _active);
				string blobMethodString;
				_xmlFile.Read("BlobMethod", out blobMethodString, "Classic");
				// An unknown method name makes Enum.Parse throw ArgumentException, and then the
				// whole list is replaced by Classic instead of keeping the names that did parse;
				// e.g. "Classic,Foo" becomes just Classic.
				try {
					BlobMethods = this.BlobMethodsFromString(blobMethodString);
				} catch (ArgumentException) {
					BlobMethods = this.BlobMethodsFromString("Classic");
				}
				_xmlFile.Read("HoughCircleSensitivitySliderUsed", out _houghCircleSensitivitySliderUsed, true);
				_xmlFile.Read("HoughCircleGamma", out _houghCircleGamma, (double)1);
				_xmlFile.Read("HoughCircleScale", out _houghCircleScale, (double)1);
				_xmlFile.Read("HoughCircleMinDist", out _houghCircleMinDist, 5);
				_xmlFile.Read("HoughCircleCannyThresh", out _houghCircleCannyThresh, 150);
				_xmlFile.Read("HoughCircleAccumThresh", out _houghCircleAccumThresh, 15);
				_xmlFile.Read("HoughCircleMinRadius", out _houghCircleMinRadius, 5);
				_xmlFile.Read("HoughCircleMaxRadius", out _houghCircleMaxRadius, 30);
				_xmlFile.Read("HoughCircleSmoothRadius", out _houghCircleSmoothRadius, 3);
				_xmlFile.Read("HoughCircleDilationRadius", out _houghCircleDilationRadius, 3);
				_xmlFile.Read("HoughCircleSensitivitySlider", out _houghCircleSensitivitySlider, 2);
				_xmlFile.Read("RefPatternFittingMethod", out _refPatFittingMethod, "Classic");
				_xmlFile.Read("AdvancedMaxMissingSpots", out _advancedMaxMissingSpot, 1);

				// Keys are lowercased so the accessors, which pass mixed-case names, reach the
				// same entry; e.g. BinThresholdPercent is stored as binthresholdpercent. Add
				// cannot meet a duplicate here, because the dictionary is still empty and the four
				// names are distinct.
				foreach (string settingName in SettingNames) {
					string name = settingName.ToLowerInvariant();
					int value;
					_xmlFile.Read(settingName, out value, 0);
					_settings.Add(name, value);
				}
			} catch (Exception) {
				// Any failure in the Settings reads lands here. Fields read before the failure
				// keep their values and the rest keep what they held before. The blob list falls
				// back to Classic if it was never assigned, and each general setting not yet
				// loaded is added as 0, so GetSetting does not throw for these names.
				if (_blobMethods == null)
					_blobMethods = this.BlobMethodsFromString("Classic");
				foreach (string settingName in SettingNames) {
					if (!_settings.ContainsKey(settingName.ToLowerInvariant()))
						_settings.Add(settingName.ToLowerInvariant(), 0);
				}
			}
			
			// Load debug settings
			try {
				_xmlFile.XmlPath = _xmlPath + "/DebugSettings";
				string[] atrNames = xmlFile.GetAtributeNames();
				// Every attribute under DebugSettings is loaded as an integer, whatever its name.
				// Two names that differ only in case map to the same key, so the second Add
				// throws; the empty catch then stops the loop, and later attributes are absent and
				// read as 0 by GetDebugSetting.
				foreach (string attrName in atrNames) {
					string name = _internalDebugPrefix + attrName.ToLowerInvariant();
					int value;
					_xmlFile.Read(attrName, out value, 0);
					_settings.Add(name, value);
				}
			} catch (Exception) {
				// ignore
			}
		}
		
		/// <summary>
		/// Writes only the Settings group, not the debug attributes. Any exception is swallowed,
		/// including the one from the null file left by the parameterless constructor. Writes made
		/// before a failure stay and the rest are skipped.
		/// </summary>
		public void Save()
		{
			try {
				// Reset because the constructor leaves XmlPath at the DebugSettings group, and it
				// may have been moved elsewhere since.
				_xmlFile.XmlPath = _xmlPath + "/Settings";
				_xmlFile.Write("Active", _active);
				_xmlFile.Write("HoughCircleSensitivitySliderUsed", _houghCircleSensitivitySliderUsed);
				_xmlFile.Write("BlobMethod", BlobMethodsToString(BlobMethods));
				_xmlFile.Write("HoughCircleGamma", _houghCircleGamma);
				_xmlFile.Write("HoughCircleScale", _houghCircleScale);
				_xmlFile.Write("HoughCircleMinDist", _houghCircleMinDist);
				_xmlFile.Write("HoughCircleCannyThresh", _houghCircleCannyThresh);
				_xmlFile.Write("HoughCircleAccumThresh", _houghCircleAccumThresh);
				_xmlFile.Write("HoughCircleMinRadius", _houghCircleMinRadius);
				_xmlFile.Write("HoughCircleMaxRadius", _houghCircleMaxRadius);
				_xmlFile.Write("HoughCircleSmoothRadius", _houghCircleSmoothRadius);
				_xmlFile.Write("HoughCircleDilationRadius", _houghCircleDilationRadius);
				_xmlFile.Write("HoughCircleSensitivitySlider", _houghCircleSensitivitySlider);
				_xmlFile.Write("RefPatternFittingMethod", _refPatFittingMethod);
				_xmlFile.Write("AdvancedMaxMissingSpots", _advancedMaxMissingSpot);
				
				foreach (string settingName in SettingNames) {
					// After the file constructor all four keys exist, either loaded or added as 0
					// in the catch, so this lookup succeeds.
					_xmlFile.Write(settingName, _settings[settingName.ToLowerInvariant()]);
				}
			} catch (Exception) {
				// ignore
			}
		}

		#region Properties
		
		[Browsable(false)]
		public bool Active {
			get {
				return _active;
			}
			set {
				_active = value;
			}
		}
		
		/// <summary>
		/// Uses the same flag as Active, shown in the property grid as an eActive choice; any value
		/// other than eActive.Yes turns it off.
		/// </summary>
		[Category ("Reference Pattern Detection")]
		[DisplayName("Ref. Patt. Detection Active?")]
		[Description("Indicates whether the reference pattern detection and the spot analysis are enabled. If they are not, only raw images will be available.")]
		public eActive AlgoActive {
			get {
				return (_active ? eActive.Yes : eActive.No);
			}
			set {
				_active = (value == eActive.Yes);
			}
		}
		
		// General blob detection settings
        [Browsable(false)]
		public int BinThresholdPercent {
			// Lives in the settings dictionary rather than in a field, so the SettingNames loops
			// load and save it; the getter throws KeyNotFoundException if the entry was never
			// loaded or set.
			get {
				return GetSetting("BinThresholdPercent");
			}
			set {
				SetSetting("BinThresholdPercent", value);
			}
		}

        [Browsable(false)]
		public int OpeningNeighborhoodSizeXY {
			get {
				return GetSetting("OpeningNeighborhoodSizeXY");
			}
			set {
				SetSetting("OpeningNeighborhoodSizeXY", value);
			}
		}

        [Browsable(false)]
		public int BlobAreaMin {
			get {
				return GetSetting("BlobAreaMin");
			}
			set {
				SetSetting("BlobAreaMin", value);
			}
		}
		
		// Hough circle detection settings
		[Browsable(false)]
		public bool HoughCircleSensitivitySliderUsed {
			get {
				return _houghCircleSensitivitySliderUsed;
			}
			set {
				_houghCircleSensitivitySliderUsed = value;
			}
		}
		
        [Browsable(false)]
		public double HoughCircleScale {
			get {
				return _houghCircleScale;
			}
			set {
				_houghCircleScale = value;
			}
		}
		
        [Browsable(false)]
        public int HoughCircleMinDist
        {
            get
            {
                return _houghCircleMinDist;
            }
            set
            {
                _houghCircleMinDist = value;
            }
        }

        [Browsable(false)]
        public int HoughCircleCannyThresh
        {
            get
            {
                return _houghCircleCannyThresh;
            }
            set
            {
                _houghCircleCannyThresh = value;
            }
        }
		
        [Browsable(false)]
        public int HoughCircleAccumThresh
        {
            get
            {
                return _houghCircleAccumThresh;
            }
            set
            {
                _houghCircleAccumThresh = value;
            }
        }

		[Browsable(false)]
		public int HoughCircleMinRadius
		{
			get {
                return _houghCircleMinRadius;
			}
			set {
				_houghCircleMinRadius = value;
			}
		}

		[Browsable(false)]
		public int HoughCircleMaxRadius {
			get {
				return _houghCircleMaxRadius;
			}
			set {
				_houghCircleMaxRadius = value;
			}
		}

		[Browsable(false)]
		public int HoughCircleSmoothRadius {
			get {
				return _houghCircleSmoothRadius;
			}
			set {
				_houghCircleSmoothRadius = value;
			}
		}

		[Browsable(false)]
		public int HoughCircleDilationRadius {
			get {
				return _houghCircleDilationRadius;
			}
			set {
				_houghCircleDilationRadius = value;
			}
		}

		[Browsable(false)]
		public double HoughCircleGamma {
			get {
				return _houghCircleGamma;
			}
			set {
				_houghCircleGamma = value;
			}
		}
		
		/// <summary>
		/// Yes when HoughCircle is in the blob method list. Setting Yes appends it once at the end
		/// and No removes it; the other methods stay as they are.
		/// </summary>
		[DisplayName("Adv. Ref. Spot Detection Active?")]
		[Description("In addition to the standard reference pattern detection, a Hough circle algorithm will increase the number of reference spots found.")]
        [Browsable(true)]
		public eActive HoughCircleUsed {
			get {
				return (GetBlobMethodUsed(BlobMethod.HoughCircle) ? eActive.Yes : eActive.No);
			}
			set {
				SetBlobMethodUsed(BlobMethod.HoughCircle, (value == eActive.Yes));
			}
		}

		/// <summary>
		/// The setter stores any integer; it does not check the range given to the editor
		/// attributes.
		/// </summary>
		[DisplayName("Adv. Ref. Spot Detection Sensitivity")]
		[Description("Use lower values for faster, less good marker detection and higher values for slower, more accurate reference spot detection.")]
		[SVUpDownUserControl("1", "3", "1")]
		[Editor(typeof(SVUpDownEditor), typeof(UITypeEditor))]
        [Browsable(true)]
		public int HoughCircleSensitivitySlider {
			get {
				return _houghCircleSensitivitySlider;
			}
			set {
				_houghCircleSensitivitySlider = value;
			}
		}
		
		/// <summary>
		/// Converts through the comma format; e.g. a list of Classic and HoughCircle reads as
		/// "Classic,HoughCircle". Unlike the constructor, an unknown name here lets the
		/// ArgumentException from Enum.Parse escape, and the list is left unchanged.
		/// </summary>
		[Browsable(false)]
		public string BlobMethodsString {
			get {
				return BlobMethodsToString(BlobMethods);
			}
			set {
				BlobMethods = BlobMethodsFromString(value);
			}
		}

		/// <summary>
		/// Returns the live list, so changes a caller makes to it change this configuration. It may
		/// hold duplicates, because only AddBlobMethod guards against them.
		/// </summary>
		[Browsable(false)]
		public List<BlobMethod> BlobMethods {
			get {
				return _blobMethods;
			}
			set {
				_blobMethods = value;
			}
		}
		
		// Other general settings
		[Browsable(false)]
		public ReferencePatternFittingMethod RefPatternFittingMethod {
			// Parses the stored name on every read, so an XML value that is not a
			// ReferencePatternFittingMethod member throws ArgumentException here rather than at
			// load time.
			get {
				return FittingMethodFromString(_refPatFittingMethod);
			}
			set {
				FittingMethodToString(ref _refPatFittingMethod, value);
			}
		}

		[Browsable(false)]
		public int AdvancedMatchingMaxMissingSpots {
			get {
				return _advancedMaxMissingSpot;
			}
			set {
				_advancedMaxMissingSpot = value;
			}
		}
		#endregion

		public void SetBlobMethodUsed(BlobMethod method, bool setting)
		{
			if (setting)
				AddBlobMethod(method);
			else
				RemoveBlobMethod(method);
		}

		/// <summary>
		/// List.Remove deletes only the first match. If the list came from a string that names a
		/// method twice, one copy remains and GetBlobMethodUsed still returns true.
		/// </summary>
		private void RemoveBlobMethod(BlobMethod method)
		{
			bool methodFound = false;
			foreach (BlobMethod element in _blobMethods) {
				if (method == element) {
					methodFound = true;
					break;
				}
			}
			if (methodFound)
				_blobMethods.Remove(method);
		}

		/// <summary>
		/// Appends only when the method is absent, so for a method already present the order of the
		/// list and the saved string do not change.
		/// </summary>
		private void AddBlobMethod(BlobMethod method)
		{
			foreach (BlobMethod element in _blobMethods) {
				if (method == element)
					return;
			}
			_blobMethods.Add(method);
		}

		public bool GetBlobMethodUsed(BlobMethod method)
		{
			foreach (BlobMethod element in _blobMethods) {
				if (element == method)
					return true;
			}
			return false;
		}
		
		[Browsable(false)]
		private int GetSetting(string Name)
		{
			// Lowercased to match the keys stored by the constructor and by SetSetting.
			string name = Name.ToLowerInvariant();
			return _settings[name];
		}
		
		[Browsable(false)]
		private void SetSetting(string Name, int value)
		{
			// The indexer adds the key when it is absent, so a name outside SettingNames is
			// accepted, but Save never writes that value.
			string name = Name.ToLowerInvariant();
			_settings[name] = value;
		}
		
		[Browsable(false)]
		internal int GetDebugSetting(string Name) {
			// Unlike GetSetting, a missing entry gives 0 instead of throwing, so 0 also means "not
			// configured". Matching ignores case; e.g. GetDebugSetting("Level") finds an attribute
			// written as level or LEVEL, stored as debug_level.
			string name = _internalDebugPrefix + Name.ToLowerInvariant();
			if (_settings.ContainsKey(name))
				return _settings[name];
			else
				return 0;
		}
			
		private List<BlobMethod> BlobMethodsFromString(string methodsString)
		{
			// RemoveEmptyEntries drops empty pieces, so an empty string gives an empty list and a
			// trailing comma is ignored; Enum.Parse is case-sensitive here and throws
			// ArgumentException for any unknown name.
			string[] methodsStringArray = methodsString.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
			List<BlobMethod> methods = new List<BlobMethod>();
			foreach (string methodString in methodsStringArray) {
				methods.Add((BlobMethod)Enum.Parse(typeof(BlobMethod), methodString));
			}
			return methods;
		}
		
		private string BlobMethodsToString(List<BlobMethod> methods)
		{
			string methodsString = string.Empty;
			// Joins with commas and no trailing separator; an empty list gives an empty string,
			// which BlobMethodsFromString reads back as an empty list.
			for (int i = 0; i < methods.Count; i++) {
				BlobMethod method = methods[i];
				if (i == methods.Count - 1) {
					methodsString += method.ToString();
				} else {
					methodsString += method.ToString() + ",";
				}
			}
			return methodsString;
		}
		
		private void FittingMethodToString(ref string str, ReferencePatternFittingMethod method)
		{
			str = method.ToString();
		}
		
		private ReferencePatternFittingMethod FittingMethodFromString(string str)
		{
			return (ReferencePatternFittingMethod)Enum.Parse(typeof(ReferencePatternFittingMethod), str);
		}
	}
}
