/*
 * Abstract base for one camera capability. The protected constructor copies type, ID, attribute
 * flags, item type and name out of a native SSVCapBase, and subclasses turn the object back into a
 * native struct through CreateCapStruct. AllocCapStruct writes those shared fields into a zeroed
 * block, WriteItem stores a value in the layout the item type needs, Cast reads one back, and
 * GetItemSizeBytes gives each item's size. Only DOUBLE, INT32 and STRING items are handled; any
 * other item type throws.
 */
using System.Runtime.InteropServices;
using System;

namespace CYVELIA.LORROLIO
{
	public unsafe abstract class CSVCameraCap : System.IDisposable
	{
		/// <summary>
		/// Native string buffer size including the terminating zero, so at most 64 characters are
		/// kept.
		/// </summary>
		private const uint SV_MAX_CAP_STRING_LENGTH = 65;
		private const int E_INVALID_ITEM_TYPE = -100006;
		private const int E_INVALID_CAST_ITEM_TYPE = -520006;

		protected eSVCapType m_Type;
		protected eSVCapItemType m_ItemType;
		protected int m_iID;
		protected string m_strCapName;
		protected int m_iAttribs;
		
		#region Public properties

		public eSVCapType Type
		{
			get
			{
				return this.m_Type;
			}
		}

		public eSVCapItemType ItemType
		{
			get
			{
				return this.m_ItemType;
			}
		}

		public int ID
		{
			get
			{
				return this.m_iID;
			}
		}

		public string Name
		{
			get
			{
				return this.m_strCapName;
			}
		}
		
		public int Attrib
		{
			get
			{
				return this.m_iAttribs;
			}
		}
		
		public abstract object Current
		{
			set;
			get;
		}
		
		#endregion
		
		#region Public functions

		public override string ToString()
		{
			return string.Format("{0} (ID:{1})\n", m_strCapName, m_iID);
		}

		public abstract SSVCapBase* CreateCapStruct();

		#endregion
		
		#region Protected methods

		protected CSVCameraCap()
		{
		}

		/// <summary>Takes type, id, attributes, item type and name from the native struct.</summary>
		protected CSVCameraCap(SSVCapBase* pCap)
		{
			this.m_Type = (eSVCapType)pCap->lType;
			this.m_iID = pCap->lID;
			this.m_iAttribs = pCap->lAttribs;
			this.m_ItemType = (eSVCapItemType)pCap->lItemType;
			this.m_strCapName = Marshal.PtrToStringAnsi(new IntPtr(pCap->szName));
		}

		protected virtual void Free()
		{
		}

		/// <summary>Allocates a zeroed native struct of the given size (freed by CSVCameraCapFactory.ReleaseCapStruct).</summary>
		protected SSVCapBase* AllocCapStruct(int iSizeBytes)
		{
			byte* p = (byte*)Marshal.AllocHGlobal(iSizeBytes).ToPointer();
			// Zeroing the whole block leaves every unset field 0 and ensures the name ends in a
			// zero byte, since at most 64 name bytes are written; a 70-character name keeps its
			// first 64 characters.
			for (int i = 0; i < iSizeBytes; i++)
				p[i] = 0;
			SSVCapBase* pCap = (SSVCapBase*)p;
			pCap->lType = (int)this.m_Type;
			pCap->lID = this.m_iID;
			pCap->lAttribs = this.m_iAttribs;
			pCap->lItemType = (int)this.m_ItemType;
			// Encoding.ASCII replaces each non-ASCII character with '?'.
			byte[] name = System.Text.Encoding.ASCII.GetBytes(this.m_strCapName ?? "");
			for (int i = 0; i < name.Length && i < SV_MAX_CAP_STRING_LENGTH - 1; i++)
				pCap->szName[i] = (sbyte)name[i];
			return pCap;
		}

		/// <summary>Writes Value as an item of ItemType to pDst (the inverse of Cast).</summary>
		protected void WriteItem(void* pDst, object Value)
		{
			switch (this.m_ItemType)
			{
				case eSVCapItemType.DOUBLE:
					*(double*)pDst = Convert.ToDouble(Value);
					break;

				// Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 becomes 2,
				// and throws OverflowException outside the int range.
				case eSVCapItemType.INT32:
					*(int*)pDst = Convert.ToInt32(Value);
					break;

				case eSVCapItemType.STRING:
					// The string is cut to 64 bytes and terminated at index n; a 3-character value
					// writes 3 bytes plus a zero at offset 3.
					byte[] s = System.Text.Encoding.ASCII.GetBytes(Convert.ToString(Value) ?? "");
					int n = (int)Math.Min(s.Length, SV_MAX_CAP_STRING_LENGTH - 1);
					Marshal.Copy(s, 0, new IntPtr(pDst), n);
					((byte*)pDst)[n] = 0;
					break;

				default:
					throw new CSVException(E_INVALID_CAST_ITEM_TYPE, CSVUtils.FormatErrorString(E_INVALID_CAST_ITEM_TYPE));
			}
		}
		
		/// <summary>
		/// Sizes match the layouts Cast and WriteItem use: 8 for DOUBLE, 4 for INT32, the full
		/// 65-byte buffer for STRING. An unsupported type throws E_INVALID_ITEM_TYPE, not the cast
		/// error code.
		/// </summary>
		protected uint  GetItemSizeBytes()
		{
			uint uiItemSizeBytes;
			switch (this.m_ItemType)
			{
				
				case eSVCapItemType.DOUBLE: 
					uiItemSizeBytes = 8;
					break;
				
				case eSVCapItemType.INT32: 
					uiItemSizeBytes = 4;
					break;
				
				case eSVCapItemType.STRING: 
					uiItemSizeBytes = SV_MAX_CAP_STRING_LENGTH;
					break;
				
				default: 
					throw new CSVException(E_INVALID_ITEM_TYPE, CSVUtils.FormatErrorString(E_INVALID_ITEM_TYPE));
			}
			return uiItemSizeBytes;
		}

		/// <summary>
		/// Reads one item at pSrc and boxes it as double, int or string; a STRING is read up to its
		/// first zero byte.
		/// </summary>
		protected object Cast(void* pSrc)
		{
			object pResult;
			switch (this.m_ItemType)
			{
				
				case eSVCapItemType.DOUBLE: 
					pResult= *(double*)pSrc;
					break;
				
				case eSVCapItemType.INT32: 
					pResult= *(int*)pSrc;
					break;
				
				case eSVCapItemType.STRING: 
					pResult=System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr(pSrc));
					break;
				
				default: 
					throw new CSVException(E_INVALID_CAST_ITEM_TYPE, CSVUtils.FormatErrorString(E_INVALID_CAST_ITEM_TYPE));				
			}
			return pResult;
		}
		#endregion
		
		#region Disposing
		
		/// <summary>
		/// DisposeManaged is empty, so disposing a cap releases nothing.
		/// </summary>
		protected virtual void  Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
		}
		
		public void  Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		private void  DisposeManaged()
		{
		}
		#endregion
	}
}
