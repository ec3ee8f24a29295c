/*
 * Static conversions between native capability structs and CSVCameraCap objects. CreateCapObject
 * picks the subclass from lType, CreateCapStruct asks the object to build its own native struct,
 * and ReleaseCapStruct frees such a struct and clears the caller's pointer.
 */
using System.Runtime.InteropServices;
using System;

namespace CYVELIA.LORROLIO
{
	internal class CSVCameraCapFactory : System.IDisposable
	{
		private const uint SVCapType_SINGLEVALUE = 0;
		private const uint SVCapType_ARRAY = 1;
		private const uint SVCapType_RANGE = 2;
		private const uint SVCapType_ENUM = 3;
		private const uint SVCapType_ROI = 4;
		private const int E_INVALID_CAM_CAP_TYPE = -520001;

		public static unsafe CSVCameraCap CreateCapObject(SSVCapBase* rCapStruct)
		{
			CSVCameraCap CapObject;
			// lType is read as unsigned, so a negative value such as -1 becomes 4294967295 and
			// reaches the unknown-type branch.
			uint uiType = (uint)rCapStruct->lType;
			switch (uiType)
			{
				case SVCapType_SINGLEVALUE:
					CapObject = new CSVCameraCapOneValue((SSVCapOneValue*)rCapStruct);
					break;
				
				case SVCapType_ARRAY:
					CapObject = new CSVCameraCapArray((SSVCapArray*)rCapStruct);
					break;
				
				case SVCapType_RANGE:
					CapObject = new CSVCameraCapRange((SSVCapRange*)rCapStruct);
					break;
				
				case SVCapType_ENUM:
					CapObject = new CSVCameraCapEnum((SSVCapEnum*)rCapStruct);
					break;
				
				case SVCapType_ROI:
					CapObject = new CSVCameraCapROI((SSVCapROI*)rCapStruct);
					break;
				
				default: 
					throw new CSVException(E_INVALID_CAM_CAP_TYPE, CSVUtils.FormatErrorString(E_INVALID_CAM_CAP_TYPE));
				
			}
			return CapObject;
		}

		public static unsafe SSVCapBase* CreateCapStruct(CSVCameraCap CapObject)
		{
			return CapObject.CreateCapStruct();
		}
		public static unsafe void  ReleaseCapStruct(SSVCapBase** ppCapStruct)
		{
			// Nulling *ppCapStruct afterwards leaves the caller holding no pointer to the freed
			// block.
			Module1.free((long)(*ppCapStruct));
			*ppCapStruct = null;
		}
		

		/// <summary>
		/// Protected because every member is static; instances can come only from subclasses.
		/// </summary>
		protected CSVCameraCapFactory()
		{
		}
		#region Disposing

		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		
		public void  Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
}
