// Stand-in for the native structs and enums of the maker's camera and image SDK (the C++ part that
// 036 CYVELIA.LORROLIO wraps). Only the types that the 036 wrappers use are defined here.
using System;
using System.Runtime.InteropServices;

namespace CYVELIA.LORROLIO.LORROLIOManaged
{
	/// <summary>Device scanners; the values equal eSVDeviceScannerID (CSVDeviceManager casts between them).</summary>
	public enum eScanner
	{
		SV_UDP = 1,
		SV_RS232 = 2,
		SV_IMAQ_RS232 = 3,
		ELROVEL_USB2 = 4,
		FX_IEEE1394 = 6,
		PGR_FLY = 7,
		VEYE = 8
	}
}

/// <summary>Trigger modes of the camera library.</summary>
public enum eSVTriggerModes
{
	SV_FREERUN = 0,
	SV_EXTERN = 1,
	SV_SOFTWARE = 2
}

/// <summary>Boolean as the image library reports it.</summary>
public enum VariantBool
{
	VariantFalse = 0,
	VariantTrue = -1
}

/// <summary>A rectangle on the sensor in pixels.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct SSVRect
{
	public uint StartX;
	public uint StartY;
	public uint Width;
	public uint Height;

	public SSVRect(uint startX, uint startY, uint width, uint height)
	{
		StartX = startX;
		StartY = startY;
		Width = width;
		Height = height;
	}

	public override string ToString()
	{
		return string.Format("{0},{1},{2},{3}", StartX, StartY, Width, Height);
	}
}

/// <summary>Pixel layout of an image object.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct SSVImageHeader
{
	public uint uiWidthPix;
	public uint uiHeightPix;
	public uint uiNofChannels;
	public uint uiNofPlanes;
	public uint uiNofBitsPerChannel;
	public uint uiNofBytesPerChannel;
	public uint uiNextPixelBytes;
	public uint uiNextLineBytes;
	public int lImgFormat;
	public ulong ullImageSizeBytes;
}

/// <summary>Frame info handed to the frame callback (first API version).</summary>
[StructLayout(LayoutKind.Sequential)]
public struct SSVIAMAcquiredFrameInfo
{
	public long llFrameID;
	public ulong ullTimeStamp;
}

/// <summary>Frame info handed to the frame callback: id, time stamp (100 ns ticks) and the frame's layout.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct SSVIAMAcquiredFrameInfoV1
{
	public long llFrameID;
	public ulong ullTimeStamp;
	public SSVImageHeader Header;
}

/// <summary>Frame callback of the camera library: status 1 = frame available.</summary>
public unsafe delegate void SVCAM_FrameCallbackV1(int iStatus, SSVIAMAcquiredFrameInfoV1 FrameInfo, void* pPrivate);

/// <summary>Common head of every capability struct. lType: 0 one value, 1 array, 2 range, 3 enum, 4 ROI.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct SSVCapBase
{
	public int lType;
	public int lID;
	public int lAttribs;
	public int lItemType;
	public fixed sbyte szName[65];
}

/// <summary>Storage for one item (double, int32 or a 65-byte string).</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct SSVCapItem
{
	public fixed byte Data[72];
}

[StructLayout(LayoutKind.Sequential)]
public struct SSVCapOneValue
{
	public SSVCapBase Base;
	public SSVCapItem Value;
}

/// <summary>pItems points at uiNofItems items of the item size (8, 4 or 65 bytes), in the same allocation.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct SSVCapArray
{
	public SSVCapBase Base;
	public uint uiNofItems;
	public byte* pItems;
}

[StructLayout(LayoutKind.Sequential)]
public struct SSVCapRange
{
	public SSVCapBase Base;
	public SSVCapItem Min;
	public SSVCapItem Max;
	public SSVCapItem Step;
	public SSVCapItem Default;
	public SSVCapItem Current;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct SSVCapEnum
{
	public SSVCapBase Base;
	public uint uiNofItems;
	public uint uiDefaultIdx;
	public uint uiCurrentIdx;
	public byte* pItems;
}

[StructLayout(LayoutKind.Sequential)]
public struct SSVCapROI
{
	public SSVCapBase Base;
	public SSVRect Current;
	public SSVRect Max;
}

/// <summary>One entry of the device registry.</summary>
public struct SSVDeviceInfo
{
	public string Label;
	public string Desc;
	public string TypeByName;
	public string DeviceID;
	public string UsedScanner;
	public string UsedScanAddress;
	public string CCM;
	public string CCMAddress;
	public string IAM;
	public string IAMAddress;
	public string FirmwareVersion;
}
