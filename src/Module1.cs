/*
 * Connects managed code to a native OpenCV-style imaging and FLANN library, and to the C++ runtime
 * start-up and shut-down logic that hosts it inside the CLR. Extern declarations expose native
 * image, matrix, stream and exception-handling entry points. Small helpers unwrap or release the
 * native pointers held inside COCV wrapper structs, turning a negative cvGetErrStatus after a
 * release into a COCVException. A set of per-type delete, copy, clone, move, print and size
 * routines serves a type-erased value holder, and further helpers tear down strings, vectors,
 * trees and Mats by freeing their buffers and zeroing their fields. The remaining methods track
 * module load state: Initialize takes a reference on kj before running sp, Cleanup and
 * DomainUnload give it back, and the release that brings kj to zero calls ss.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;
using CYVELIA.Imaging.OpenCV;
using CYVELIA.LORROLIO;

internal partial class Module1
{
	/// <summary>
	/// DomainUnload sets this to 1 with Interlocked.Exchange, so only the first unload notification
	/// that still sees 0 runs the teardown; ResetDomainUninitialized puts it back to 0.
	/// FixedAddressValueType keeps each of these statics at one address for the life of the domain,
	/// so native code can hold a pointer to it.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUninitialized;

	/// <summary>
	/// Progress marker that ResetNativeState returns to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State nativeState;

	/// <summary>
	/// Cleared again by ResetEntered.
	/// </summary>
	[FixedAddressValueType]
	internal static bool entered;

	/// <summary>
	/// Progress marker that ResetNativeVtablesState returns to Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State nativeVtablesState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so an unload event that arrives before it is set
	/// skips the teardown.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainInitialized;

	/// <summary>
	/// Progress markers for per-domain and per-process start-up, returned to Uninitialized by their
	/// reset helpers.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State perAppDomainState;

	[FixedAddressValueType]
	internal static Progress.State perProcessState;

	/// <summary>
	/// Raw GCHandle value read by GetCurrentHandle. Null means no handle, and SetCurrentValue sets
	/// it to null before calling tf.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* currentHandle;

	/// <summary>
	/// AddReference increments it and RemoveReference decrements it; reaching 0 calls th.
	/// AddReference first restarts it at 0 when HasCurrentValue reports no value.
	/// </summary>
	[FixedAddressValueType]
	internal static int referenceCount;

	/// <summary>
	/// Capacity of the app-domain exit list in slots. _initatexit_app_domain sets it to 32 for a
	/// 128-byte buffer, which is 4 bytes per slot and matches the int-sized pointers used
	/// throughout this code.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, stored in the encoded form EncodePointer returns, so it
	/// has to be decoded before it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the used part of the exit list; it starts equal to the begin pointer, which means the
	/// list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Reverses EncodePointer; the list pointers stored by _initatexit_m and _initatexit_app_domain
	/// are kept in encoded form.
	/// </summary>
	[DllImport("KERNEL32.dll")]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public unsafe static extern void* DecodePointer(void* Ptr);

	/// <summary>
	/// Returns the C runtime's encoded form of a null pointer, the value an encoded list pointer
	/// holds when nothing was set.
	/// </summary>
	[DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public unsafe static extern void* _encoded_null();

	[DllImport("KERNEL32.dll")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* EncodePointer(void* Ptr);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0);

	/// <summary>
	/// Native operator new taking a byte count. The copy helpers test its result for null and store
	/// null in the slot in that case instead of writing through it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(uint p0);

	/// <summary>
	/// Takes the address of the kernel pointer so the library can clear it. ReleaseConvKernel still
	/// zeroes the slot itself afterwards.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvReleaseStructuringElement(_IplConvKernel** p0);

	/// <summary>
	/// Maps a status code to its message text; the release helpers build the COCVException message
	/// from it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* cvErrorStr(int p0);

	/// <summary>
	/// Library status of the last call. The helpers in this file treat any negative value as
	/// failure.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int cvGetErrStatus();

	/// <summary>
	/// Builds a structuring element from width, height, anchor, shape and an optional value array;
	/// the result is what GetConvKernel later hands out.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern _IplConvKernel* cvCreateStructuringElementEx(int p0, int p1, int p2, int p3, int p4, int* p5);

	/// <summary>
	/// The __Cxx entry points let managed frames take part in native C++ exception handling:
	/// registering and unregistering an exception object, filtering, querying size and detecting a
	/// rethrow.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern int __CxxQueryExceptionSize();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	/// <summary>
	/// Native array delete, the counterpart of array new.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void DeleteArray(void* p0);

	/// <summary>
	/// cvReleaseImage frees both the header and the pixel data, while cvReleaseImageHeader frees
	/// only the header. ReleaseImage picks one by the mode stored in the wrapper.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvReleaseImage(_IplImage** p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvReleaseImageHeader(_IplImage** p0);

	/// <summary>
	/// Create pair matching the release pair above: a full image with its data, or only a header
	/// that points at memory owned elsewhere.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern _IplImage* cvCreateImage(CvSize p0, int p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern _IplImage* cvCreateImageHeader(CvSize p0, int p1, int p2);

	/// <summary>
	/// Matrix release and creation; ReleaseMatrix calls cvReleaseMat on the slot inside a
	/// COCVMatrix.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvReleaseMat(CvMat** p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern CvMat* cvCreateMat(int p0, int p1, int p2);

	/// <summary>
	/// Fills an affine 2x3 rotation matrix from center, angle and scale into the given CvMat and
	/// returns it; cvWarpAffine takes such a matrix.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern CvMat* cv2DRotationMatrix(CvPoint2D32f p0, double p1, double p2, CvMat* p3);

	/// <summary>
	/// Thiscall into the std container base. UShortVectorDestroy and ByteVectorDestroy call it
	/// before freeing their buffer.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void OrphanAll(std._Container_base0* p0);

	/// <summary>
	/// Thiscall wrappers over native iostream state: good bit, flags, width get and set, clear,
	/// stream buffer, fill character and tied stream.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool IosGood(std.ios_base* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int IosFlags(std.ios_base* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern long IosWidth(std.ios_base* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long IosWidth(std.ios_base* p0, long p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern void IosClear(std.basic_ios* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern std.streambuf* IosRdbuf(std.basic_ios* p0);

	/// <summary>
	/// Native ostream inserters, one overload per value type. The value holder's Print routines
	/// write through these or through na and nb.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern std.ostream* WriteValue(std.ostream* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ostream* WriteValue(std.ostream* p0, uint p1);

	/// <summary>
	/// Flush, character output and suffix handling for the native ostream, used by the inserters
	/// above.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.ostream* OstreamFlush(std.ostream* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern int StreambufPutChar(std.streambuf* p0, sbyte p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte IosFill(std.basic_ios* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern std.ostream* IosTie(std.basic_ios* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void OstreamSuffix(std.ostream* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long StreambufPutChars(std.streambuf* p0, sbyte* p1, long p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern std.ostream* WriteValue(std.ostream* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern std.ostream* WriteValue(std.ostream* p0, float p1);

	/// <summary>
	/// Raises a native C++ exception from an object and its throw information.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Byte copy used by ByteCopy and UShortCopy. memmove semantics allow the source and
	/// destination ranges to overlap.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void* memmove(void* p0, void* p1, uint p2);

	/// <summary>
	/// Reports whether a native exception is currently being unwound.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool UncaughtException();

	/// <summary>
	/// Standard library error raisers for length and range violations; each takes a message string.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void ThrowLengthError(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void ThrowOutOfRange(sbyte* p0);

	/// <summary>
	/// Copy-construct and construct-from-message forms of std::exception, plus its destructor.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern std.exception* ExceptionInit(std.exception* p0, std.exception* p1);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern std.exception* ExceptionInit(std.exception* p0, sbyte** p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern void ExceptionDestroy(std.exception* p0);

	/// <summary>
	/// Atomic add on a native int, used for native reference counts.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int AtomicAdd(int* p0, int p1);

	/// <summary>
	/// Native Mat assignment, a thiscall on the left-hand Mat.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void MatAssign(cv.Mat* p0, cv.Mat* p1);

	/// <summary>
	/// C-API per-element arithmetic. The void* arguments accept any image or matrix header, and the
	/// last pointer of the And, Sub and Add forms is an optional mask.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvAnd(void* p0, void* p1, void* p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvMul(void* p0, void* p1, void* p2, double p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvConvertScale(void* p0, void* p1, double p2, double p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvSub(void* p0, void* p1, void* p2, void* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvAdd(void* p0, void* p1, void* p2, void* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvAddS(void* p0, CvScalar p1, void* p2, void* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvAddWeighted(void* p0, double p1, void* p2, double p3, double p4, void* p5);

	/// <summary>
	/// Applies a fixed threshold of the given type and returns the threshold value used.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double cvThreshold(void* p0, void* p1, double p2, double p3, int p4);

	/// <summary>
	/// Memory storage owns the sequence that cvHoughCircles returns, so circle results have to be
	/// read with cvGetSeqElem before the storage is released.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvReleaseMemStorage(CvMemStorage** p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* cvGetSeqElem(CvSeq* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern CvSeq* cvHoughCircles(void* p0, void* p1, int p2, double p3, double p4, double p5, double p6, int p7, int p8);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern CvMemStorage* cvCreateMemStorage(int p0);

	/// <summary>
	/// Morphology and edge-detection entry points. cvDilate and cvErode take a kernel such as the
	/// one GetConvKernel returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvDilate(void* p0, void* p1, _IplConvKernel* p2, int p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvCanny(void* p0, void* p1, double p2, double p3, int p4);

	/// <summary>
	/// Smoothing, lookup-table mapping and resizing in the C API.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvSmooth(void* p0, void* p1, int p2, int p3, int p4, double p5, double p6);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvLUT(void* p0, void* p1, void* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvResize(void* p0, void* p1, int p2);

	/// <summary>
	/// The blob-library functions here have no DllImport. They are bound as unmanaged methods with
	/// PreserveSig, and blobs are held in a std map.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void cvFilterByArea(std.blob_map* p0, uint p1, uint p2);

	/// <summary>
	/// Labels the connected regions of the first image into the second and fills the blob map; the
	/// uint result comes from the native call.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern uint cvLabel(_IplImage* p0, _IplImage* p1, std.blob_map* p2);

	/// <summary>
	/// Returns the width and height of any array header.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern CvSize cvGetSize(void* p0);

	/// <summary>
	/// Chain-code and polygon helpers of the blob library, working on native point vectors.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double cvContourPolygonPerimeter(std.point_vector* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.point_vector* cvConvertChainCodesToPolygon(cvb.CvContourChainCode* p0);

	/// <summary>
	/// Draws a circle given center, radius, color, thickness, line type and shift.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvCircle(void* p0, CvPoint p1, int p2, CvScalar p3, int p4, int p5, int p6);

	/// <summary>
	/// Restricts later operations on the image to the given rectangle.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvSetImageROI(_IplImage* p0, CvRect p1);

	/// <summary>
	/// Derivative filter, channel merge and split, DCT, remapping and affine warp in the C API.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvSobel(void* p0, void* p1, int p2, int p3, int p4);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvMerge(void* p0, void* p1, void* p2, void* p3, void* p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvDCT(void* p0, void* p1, int p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvSplit(void* p0, void* p1, void* p2, void* p3, void* p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void cvRemap(void* p0, void* p1, void* p2, void* p3, int p4, CvScalar p5);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvWarpAffine(void* p0, void* p1, CvMat* p2, int p3, CvScalar p4);

	/// <summary>
	/// Mat storage release. MatDestroy and MatDelete call FastFree for an external size buffer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern void MatDeallocate(cv.Mat* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern void FastFree(void* p0);

	/// <summary>
	/// Wraps a CvMat as a Mat, with the flag selecting whether the data is copied.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv.Mat* MatInit(cv.Mat* p0, CvMat* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

	/// <summary>
	/// Flips around the axis chosen by the mode argument.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvFlip(void* p0, void* p1, int p2);

	/// <summary>
	/// MatExpr operator overloads and InputArray/OutputArray wrappers of the C++ API; an expression
	/// is materialised through MatAssignExpr or passed on through InputArrayInit.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv.MatExpr* MatExprOperator(cv.MatExpr* p0, cv.Mat* p1, cv.Mat* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv._InputArray* InputArrayInit(cv._InputArray* p0, cv.MatExpr* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern double InputArrayNorm(cv._InputArray* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv.MatExpr* MatExprOperator(cv.MatExpr* p0, cv.MatExpr* p1, cv.MatExpr* p2);

	/// <summary>
	/// SVD decomposition of an InputArray with flags.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv.SVD* SvdInit(cv.SVD* p0, cv._InputArray* p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* MatAssignExpr(cv.Mat* p0, cv.MatExpr* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern cv.MatExpr* MatExprOperator(cv.MatExpr* p0, cv.MatExpr* p1, cv.Mat* p2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.MatExpr* MatExprReverseOperator(cv.MatExpr* p0, cv.Mat* p1, cv.MatExpr* p2);

	/// <summary>
	/// Sub-matrix view of a Mat by a row range and a column range.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv.Mat* MatInit(cv.Mat* p0, cv.Mat* p1, cv.Range* p2, cv.Range* p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv.MatExpr* MatExprScalar(cv.MatExpr* p0, cv.Mat* p1, cv.Scalar* p2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv._OutputArray* NoArray();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.Scalar* ComputeScalar(cv.Scalar* p0, cv._InputArray* p1, cv._InputArray* p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv.Mat* MatFromMat(cv.Mat* p0, cv.Mat* p1, int p2, int p3);

	/// <summary>
	/// FLANN index parameters, search parameters and index lifetime. The KD-tree and search
	/// parameter destroyers reuse the base IndexParams destructor.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void IndexParamsDestroy(cv.flann.IndexParams* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv.flann.SearchParams* SearchParamsInit(cv.flann.SearchParams* p0, int p1, float p2, [MarshalAs(UnmanagedType.U1)] bool p3);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void IndexDestroy(cv.flann.Index* p0);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern cv._InputArray* InputArrayInit(cv._InputArray* p0, cv.Mat* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv.flann.KDTreeIndexParams* KDTreeIndexParamsInit(cv.flann.KDTreeIndexParams* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cv.flann.Index* IndexInit(cv.flann.Index* p0, cv._InputArray* p1, cv.flann.IndexParams* p2, cvflann.flann_distance_t p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	internal unsafe static extern cv._OutputArray* OutputArrayInit(cv._OutputArray* p0, cv.Mat* p1);

	/// <summary>
	/// Converts a Mat into an OutputArray with the given type, scale and shift.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void MatConvertTo(cv.Mat* p0, cv._OutputArray* p1, int p2, double p3, double p4);

	/// <summary>
	/// Allocates Mat storage for the given number of dimensions, sizes and type.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void MatCreate(cv.Mat* p0, int p1, int* p2, int p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvErode(void* p0, void* p1, _IplConvKernel* p2, int p3);

	/// <summary>
	/// Finds the minimum and maximum values and their locations, optionally under a mask;
	/// cvMatchTemplate yields a result map suited to it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void cvMinMaxLoc(void* p0, double* p1, double* p2, CvPoint* p3, CvPoint* p4, void* p5);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvMatchTemplate(void* p0, void* p1, void* p2, int p3);

	/// <summary>
	/// Statistics helpers: non-zero count, mean, and mean with standard deviation, each optionally
	/// masked where a mask argument exists.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int cvCountNonZero(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal unsafe static extern CvScalar cvAvg(void* p0, void* p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern void cvAvgSdv(void* p0, CvScalar* p1, CvScalar* p2, void* p3);

	/// <summary>
	/// Returns an id for the current fiber.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Runtime exit and abort entry points used during start-up and shut-down.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	internal static extern void _amsg_exit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern void __security_init_cookie();

	[DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// Reads the kernel pointer stored as a 32-bit value at byte offset 4 of the wrapper. Zero
	/// there means no kernel is attached or it was already released, and that case raises
	/// COCVException with code -1 so null never reaches native code.
	/// </summary>
	internal unsafe static _IplConvKernel* GetConvKernel(COCVConvKernel* h)
	{
		_IplConvKernel* result = (_IplConvKernel*)(*(int*)((byte*)h + 4));
		if (result == null)
		{
			throw new COCVException(-1, "operator cvMat*: no matrix associated");
		}

		return result;
	}

	/// <summary>
	/// Releases the kernel held at offset 4 and leaves the slot at 0, so a second call finds 0 and
	/// skips the native release. If the status check throws, the final zeroing is not reached.
	/// </summary>
	internal unsafe static void ReleaseConvKernel(COCVConvKernel* h)
	{
		COCVConvKernel* ptr = (COCVConvKernel*)((byte*)h + 4);
		if (*(int*)ptr != 0)
		{
			cvReleaseStructuringElement((_IplConvKernel**)ptr);
			// A negative status after the release becomes a COCVException carrying the status code
			// and the cvErrorStr text for that code.
			if (cvGetErrStatus() < 0)
			{
				throw new COCVException(cvGetErrStatus(), new string((sbyte*)cvErrorStr(cvGetErrStatus())));
			}
		}

		*(int*)ptr = 0;
	}

	/// <summary>
	/// Offset 8 holds the image pointer and offset 4 a mode: 0 releases only the header, 1 releases
	/// header and data, and any other value releases nothing. On normal return both fields are 0,
	/// so the wrapper then reads as empty and a repeated call does no native work.
	/// </summary>
	internal unsafe static void ReleaseImage(COCVImage* h)
	{
		COCVImage* ptr = (COCVImage*)((byte*)h + 8);
		if (*(int*)ptr != 0)
		{
			switch (*(int*)((byte*)h + 4))
			{
			case 0:
				cvReleaseImageHeader((_IplImage**)ptr);
				if (cvGetErrStatus() < 0)
				{
					throw new COCVException(cvGetErrStatus(), new string((sbyte*)cvErrorStr(cvGetErrStatus())));
				}

				break;
			case 1:
				cvReleaseImage((_IplImage**)ptr);
				if (cvGetErrStatus() < 0)
				{
					throw new COCVException(cvGetErrStatus(), new string((sbyte*)cvErrorStr(cvGetErrStatus())));
				}

				break;
			}
		}

		*(int*)ptr = 0;
		*(int*)((byte*)h + 4) = 0;
	}

	/// <summary>
	/// Same unwrap rule as GetConvKernel, but the image pointer sits at offset 8 because offset 4
	/// holds the release mode.
	/// </summary>
	internal unsafe static _IplImage* GetIplImage(COCVImage* h)
	{
		_IplImage* result = (_IplImage*)(*(int*)((byte*)h + 8));
		if (result == null)
		{
			throw new COCVException(-1, "operator IplImage*: no image associated");
		}

		return result;
	}

	/// <summary>
	/// Matrix wrappers keep their pointer at offset 4. Zero raises COCVException(-1) instead of
	/// returning null.
	/// </summary>
	internal unsafe static CvMat* GetCvMat(COCVMatrix* h)
	{
		CvMat* result = (CvMat*)(*(int*)((byte*)h + 4));
		if (result == null)
		{
			throw new COCVException(-1, "operator cvMat*: no matrix associated");
		}

		return result;
	}

	/// <summary>
	/// Same release-then-zero pattern as ReleaseConvKernel, using cvReleaseMat.
	/// </summary>
	internal unsafe static void ReleaseMatrix(COCVMatrix* h)
	{
		COCVMatrix* ptr = (COCVMatrix*)((byte*)h + 4);
		if (*(int*)ptr != 0)
		{
			cvReleaseMat((CvMat**)ptr);
			if (cvGetErrStatus() < 0)
			{
				throw new COCVException(cvGetErrStatus(), new string((sbyte*)cvErrorStr(cvGetErrStatus())));
			}
		}

		*(int*)ptr = 0;
	}

	internal unsafe static void DestroyBoolStruct(std._Bool_struct* h)
	{
	}

	/// <summary>
	/// Placement form of delete. The object lives in storage the caller owns, so nothing is freed;
	/// LabelPairInit calls it when a copy throws.
	/// </summary>
	internal unsafe static void delete(void* h, void* place)
	{
	}

	/// <summary>
	/// Frees the heap cell the holder slot points to and zeroes the slot, so a later delete on the
	/// same slot sees null and does nothing.
	/// </summary>
	internal unsafe static void CentersInitStaticDelete(cvflann.anyimpl.centers_init_policy* h, void** x)
	{
		void* ptr = (void*)*(int*)x;
		if (ptr != null)
		{
			delete(ptr);
		}

		*(int*)x = 0;
	}

	internal unsafe static void CentersInitCopyFromValue(cvflann.anyimpl.centers_init_policy* h, void* src, void** pdest)
	{
		cvflann.flann_centers_init_t* ptr = (cvflann.flann_centers_init_t*)@new(4u);
		void* result;
		if (ptr != null)
		{
			*(int*)ptr = *(int*)src;
			result = ptr;
		}
		else
		{
			result = null;
		}

		*(int*)pdest = (int)result;
	}

	/// <summary>
	/// For heap-stored types the value is reached through the pointer kept in the slot, unlike the
	/// int, long, float, bool and uint routines below, which return the slot address itself.
	/// </summary>
	internal unsafe static void* CentersInitGetValue(cvflann.anyimpl.centers_init_policy* h, void** src)
	{
		return (void*)*(int*)src;
	}

	internal unsafe static uint CentersInitGetSize(cvflann.anyimpl.centers_init_type* h)
	{
		return 4u;
	}

	/// <summary>
	/// Same heap-cell scheme as the centers-init routines, applied to the algorithm value.
	/// </summary>
	internal unsafe static void AlgorithmStaticDelete(cvflann.anyimpl.algorithm_policy* h, void** x)
	{
		void* ptr = (void*)*(int*)x;
		if (ptr != null)
		{
			delete(ptr);
		}

		*(int*)x = 0;
	}

	internal unsafe static void AlgorithmCopyFromValue(cvflann.anyimpl.algorithm_policy* h, void* src, void** pdest)
	{
		cvflann.flann_algorithm_t* ptr = (cvflann.flann_algorithm_t*)@new(4u);
		void* result;
		if (ptr != null)
		{
			*(int*)ptr = *(int*)src;
			result = ptr;
		}
		else
		{
			result = null;
		}

		*(int*)pdest = (int)result;
	}

	internal unsafe static void* AlgorithmGetValue(cvflann.anyimpl.algorithm_policy* h, void** src)
	{
		return (void*)*(int*)src;
	}

	internal unsafe static uint AlgorithmGetSize(cvflann.anyimpl.algorithm_type* h)
	{
		return 4u;
	}

	/// <summary>
	/// The empty marker holds no data. Copy and clone allocate a 1-byte cell and store its address,
	/// delete frees that cell, and move changes neither slot.
	/// </summary>
	internal unsafe static void EmptyAnyStaticDelete(cvflann.anyimpl.empty_any_policy* h, void** x)
	{
		void* ptr = (void*)*(int*)x;
		if (ptr != null)
		{
			delete(ptr);
		}

		*(int*)x = 0;
	}

	internal unsafe static void EmptyAnyCopyFromValue(cvflann.anyimpl.empty_any_policy* h, void* src, void** pdest)
	{
		cvflann.anyimpl.empty_any* ptr = (cvflann.anyimpl.empty_any*)@new(1u);
		*(int*)pdest = (int)ptr;
	}

	internal unsafe static void EmptyAnyClone(cvflann.anyimpl.empty_any_policy* h, void** src, void** pdest)
	{
		cvflann.anyimpl.empty_any* ptr = (cvflann.anyimpl.empty_any*)@new(1u);
		*(int*)pdest = (int)ptr;
	}

	internal unsafe static void EmptyAnyMove(cvflann.anyimpl.empty_any_policy* h, void** src, void** pdest)
	{
	}

	internal unsafe static void* EmptyAnyGetValue(cvflann.anyimpl.empty_any_policy* h, void** src)
	{
		return (void*)*(int*)src;
	}

	internal unsafe static uint EmptyAnyGetSize(cvflann.anyimpl.empty_any_type* h)
	{
		return 1u;
	}

	/// <summary>
	/// Small values are stored directly in the pointer-sized slot, so there is no heap cell to
	/// free.
	/// </summary>
	internal unsafe static void IntStaticDelete(cvflann.anyimpl.int_policy* h, void** x)
	{
	}

	/// <summary>
	/// A null slot pointer is skipped; otherwise the 4-byte value is written into the slot itself.
	/// </summary>
	internal unsafe static void IntCopyFromValue(cvflann.anyimpl.int_policy* h, void* src, void** pdest)
	{
		if (pdest != null)
		{
			*(int*)pdest = *(int*)src;
		}
	}

	internal unsafe static void IntClone(cvflann.anyimpl.int_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void IntMove(cvflann.anyimpl.int_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	/// <summary>
	/// Returns the slot address because the value lives inside the slot, not behind it.
	/// </summary>
	internal unsafe static void* IntGetValue(cvflann.anyimpl.int_policy* h, void** src)
	{
		return (void*)src;
	}

	/// <summary>
	/// Passes the stored int and the stream on to na.
	/// </summary>
	internal unsafe static void IntPrint(cvflann.anyimpl.int_policy* h, std.ostream* @out, void** src)
	{
		na(@out, *(int*)src);
	}

	internal unsafe static uint IntGetSize(cvflann.anyimpl.int_type* h)
	{
		return 4u;
	}

	internal unsafe static void LongStaticDelete(cvflann.anyimpl.long_policy* h, void** x)
	{
	}

	/// <summary>
	/// Long uses the same in-slot storage as int, 4 bytes wide.
	/// </summary>
	internal unsafe static void LongCopyFromValue(cvflann.anyimpl.long_policy* h, void* src, void** pdest)
	{
		if (pdest != null)
		{
			*(int*)pdest = *(int*)src;
		}
	}

	internal unsafe static void LongClone(cvflann.anyimpl.long_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void LongMove(cvflann.anyimpl.long_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void* LongGetValue(cvflann.anyimpl.long_policy* h, void** src)
	{
		return (void*)src;
	}

	internal unsafe static void LongPrint(cvflann.anyimpl.long_policy* h, std.ostream* @out, void** src)
	{
		WriteValue(@out, *(int*)src);
	}

	internal unsafe static uint LongGetSize(cvflann.anyimpl.long_type* h)
	{
		return 4u;
	}

	internal unsafe static void FloatStaticDelete(cvflann.anyimpl.float_policy* h, void** x)
	{
	}

	/// <summary>
	/// Copies the value as a float. Clone and move copy the same 4 bytes as an int, which carries
	/// the bit pattern across unchanged.
	/// </summary>
	internal unsafe static void FloatCopyFromValue(cvflann.anyimpl.float_policy* h, void* src, void** pdest)
	{
		if (pdest != null)
		{
			*(float*)pdest = *(float*)src;
		}
	}

	internal unsafe static void FloatClone(cvflann.anyimpl.float_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void FloatMove(cvflann.anyimpl.float_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void* FloatGetValue(cvflann.anyimpl.float_policy* h, void** src)
	{
		return (void*)src;
	}

	internal unsafe static void FloatPrint(cvflann.anyimpl.float_policy* h, std.ostream* @out, void** src)
	{
		WriteValue(@out, *(float*)src);
	}

	internal unsafe static uint FloatGetSize(cvflann.anyimpl.float_type* h)
	{
		return 4u;
	}

	internal unsafe static void BoolStaticDelete(cvflann.anyimpl.bool_policy* h, void** x)
	{
	}

	/// <summary>
	/// Copy writes a single byte into the slot, while clone and move copy 4 bytes; BoolPrint reads
	/// only the first byte.
	/// </summary>
	internal unsafe static void BoolCopyFromValue(cvflann.anyimpl.bool_policy* h, void* src, void** pdest)
	{
		if (pdest != null)
		{
			*(byte*)pdest = *(byte*)src;
		}
	}

	internal unsafe static void BoolClone(cvflann.anyimpl.bool_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void BoolMove(cvflann.anyimpl.bool_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void* BoolGetValue(cvflann.anyimpl.bool_policy* h, void** src)
	{
		return (void*)src;
	}

	/// <summary>
	/// Any non-zero byte prints as true.
	/// </summary>
	internal unsafe static void BoolPrint(cvflann.anyimpl.bool_policy* h, std.ostream* @out, void** src)
	{
		WriteValue(@out, *(byte*)src != 0);
	}

	internal unsafe static uint BoolGetSize(cvflann.anyimpl.bool_type* h)
	{
		return 1u;
	}

	internal unsafe static void UIntStaticDelete(cvflann.anyimpl.uint_policy* h, void** x)
	{
	}

	internal unsafe static void UIntCopyFromValue(cvflann.anyimpl.uint_policy* h, void* src, void** pdest)
	{
		if (pdest != null)
		{
			*(int*)pdest = *(int*)src;
		}
	}

	internal unsafe static void UIntClone(cvflann.anyimpl.uint_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void UIntMove(cvflann.anyimpl.uint_policy* h, void** src, void** pdest)
	{
		*(int*)pdest = *(int*)src;
	}

	internal unsafe static void* UIntGetValue(cvflann.anyimpl.uint_policy* h, void** src)
	{
		return (void*)src;
	}

	/// <summary>
	/// Reinterprets the slot's 4 bytes as unsigned, so a stored bit pattern of all ones prints as
	/// 4294967295 rather than -1.
	/// </summary>
	internal unsafe static void UIntPrint(cvflann.anyimpl.uint_policy* h, std.ostream* @out, void** src)
	{
		WriteValue(@out, (uint)(*(int*)src));
	}

	internal unsafe static uint UIntGetSize(cvflann.anyimpl.uint_type* h)
	{
		return 4u;
	}

	/// <summary>
	/// StringDestroy with flag 1 both resets the string and frees the 28-byte object itself; the
	/// slot is then zeroed.
	/// </summary>
	internal unsafe static void StringStaticDelete(cvflann.anyimpl.string_policy* h, void** x)
	{
		void* ptr = (void*)*(int*)x;
		if (ptr != null)
		{
			StringDestroy((std.basic_string*)ptr, 1u);
		}

		*(int*)x = 0;
	}

	/// <summary>
	/// Allocates 28 bytes for a new string object and puts it in the empty inline state before
	/// filling it: capacity 15 at offset 20, length 0 at offset 16 and a 0 in the first byte. ms is
	/// then called with src, start 0 and count uint.MaxValue.
	/// </summary>
	internal unsafe static void StringCopyFromValue(cvflann.anyimpl.string_policy* h, void* src, void** pdest)
	{
		std.basic_string* ptr = (std.basic_string*)@new(28u);
		std.basic_string* result;
		try
		{
			if (ptr != null)
			{
				*(int*)((byte*)ptr + 20) = 15;
				*(int*)((byte*)ptr + 16) = 0;
				*(sbyte*)ptr = 0;
				ms(ptr, (std.basic_string*)src, 0u, uint.MaxValue);
				result = ptr;
			}
			else
			{
				result = null;
			}
		}
		catch
		{
			delete(ptr);
			throw;
		}

		*(int*)pdest = (int)result;
	}

	/// <summary>
	/// Like StringCopyFromValue, except that the source is the string object src's slot points to,
	/// not src itself.
	/// </summary>
	internal unsafe static void StringClone(cvflann.anyimpl.string_policy* h, void** src, void** pdest)
	{
		std.basic_string* ptr = (std.basic_string*)@new(28u);
		std.basic_string* result;
		try
		{
			if (ptr != null)
			{
				std.basic_string* ptr2 = (std.basic_string*)*(int*)src;
				*(int*)((byte*)ptr + 20) = 15;
				*(int*)((byte*)ptr + 16) = 0;
				*(sbyte*)ptr = 0;
				ms(ptr, ptr2, 0u, uint.MaxValue);
				result = ptr;
			}
			else
			{
				result = null;
			}
		}
		catch
		{
			delete(ptr);
			throw;
		}

		*(int*)pdest = (int)result;
	}

	/// <summary>
	/// Reuses the object already in pdest. A capacity of 16 or more means its text sits in a
	/// separate buffer whose pointer is at offset 0, and that buffer is freed before the object is
	/// reset and filled from src's object. With capacity 15 nothing is freed.
	/// </summary>
	internal unsafe static void StringMove(cvflann.anyimpl.string_policy* h, void** src, void** pdest)
	{
		std.basic_string* ptr = (std.basic_string*)*(int*)pdest;
		if (16u <= *(uint*)((byte*)ptr + 20))
		{
			delete((void*)*(int*)ptr);
		}

		*(int*)((byte*)ptr + 20) = 15;
		*(int*)((byte*)ptr + 16) = 0;
		*(sbyte*)ptr = 0;
		ms((std.basic_string*)(*(int*)pdest), (std.basic_string*)(*(int*)src), 0u, uint.MaxValue);
	}

	internal unsafe static void* StringGetValue(cvflann.anyimpl.string_policy* h, void** src)
	{
		return (void*)*(int*)src;
	}

	internal unsafe static void StringPrint(cvflann.anyimpl.string_policy* h, std.ostream* @out, void** src)
	{
		// Passes the stored string pointer value to nb with the stream.
		nb(@out, *(int*)src);
	}

	/// <summary>
	/// Matches the 28 bytes allocated for each string object by the copy and clone routines.
	/// </summary>
	internal unsafe static uint StringGetSize(cvflann.anyimpl.string_type* h)
	{
		return 28u;
	}

	/// <summary>
	/// Frees an out-of-line buffer when the capacity is at least 16, resets the object to the empty
	/// inline state, and also frees the object itself when bit 0 of flags is set. It returns h in
	/// every case.
	/// </summary>
	internal unsafe static void* StringDestroy(std.basic_string* h, uint flags)
	{
		if (16u <= *(uint*)((byte*)h + 20))
		{
			delete((void*)*(int*)h);
		}

		*(int*)((byte*)h + 20) = 15;
		*(int*)((byte*)h + 16) = 0;
		*(sbyte*)h = 0;
		if ((flags & 1u) != 0u)
		{
			delete(h);
		}

		return h;
	}

	/// <summary>
	/// The vector is three pointers at offsets 0, 4 and 8. When the first is non-zero, OrphanAll
	/// runs and that buffer is freed; then all three are zeroed, so the vector reads as empty and a
	/// second destroy frees nothing.
	/// </summary>
	internal unsafe static void UShortVectorDestroy(std.ushort_vector* h)
	{
		if (*(int*)h != 0)
		{
			OrphanAll((std._Container_base0*)h);
			delete((void*)*(int*)h);
		}

		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
	}

	/// <summary>
	/// count is ignored because delete takes only the pointer.
	/// </summary>
	internal unsafe static void UShortAllocatorDeallocate(std.ushort_allocator* h, ushort* ptr, uint count)
	{
		delete(ptr);
	}

	/// <summary>
	/// Copies the byte range from first up to last into dest and returns the address just past the
	/// copied bytes. For last - first = 10 it moves 10 bytes and returns dest + 10.
	/// </summary>
	internal unsafe static byte* ByteCopy(std.byte_vector* h, byte* first, byte* last, byte* dest)
	{
		uint num = (uint)(int)((nint)last - (nint)first);
		memmove(dest, first, num);
		return dest + (int)num;
	}

	/// <summary>
	/// The element count is the byte distance shifted right by one and doubled back into bytes, so
	/// a 7-byte gap becomes 3 elements, or 6 bytes.
	/// </summary>
	internal unsafe static ushort* UShortCopy(std.ushort_vector* h, ushort* first, ushort* last, ushort* dest)
	{
		uint num = (uint)(int)(((nint)last - (nint)first >> 1) * 2);
		memmove(dest, first, num);
		return (ushort*)((byte*)dest + (int)num);
	}

	internal unsafe static void ByteAllocatorDeallocate(std.byte_allocator* h, byte* ptr, uint count)
	{
		delete(ptr);
	}

	/// <summary>
	/// Same three-pointer teardown as UShortVectorDestroy, for the byte vector.
	/// </summary>
	internal unsafe static void ByteVectorDestroy(std.byte_vector* h)
	{
		if (*(int*)h != 0)
		{
			OrphanAll((std._Container_base0*)h);
			delete((void*)*(int*)h);
		}

		*(int*)h = 0;
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 8) = 0;
	}

	/// <summary>
	/// The chain-code vector sits at offset 8 of the contour and is handed to pq.
	/// </summary>
	internal unsafe static void ChainCodeDestroy(cvb.CvContourChainCode* h)
	{
		pq((std.chain_code_vector*)((byte*)h + 8));
	}

	/// <summary>
	/// The tree keeps its head node pointer at offset 4, and the iterator holds only that pointer.
	/// </summary>
	internal unsafe static std.tree_const_iterator* TreeGetHeadIterator(std.label_tree* h, std.tree_const_iterator* result)
	{
		*(int*)result = *(int*)((byte*)h + 4);
		return result;
	}

	internal unsafe static std.tree_iterator* TreeIteratorInit(std.tree_iterator* h)
	{
		qg((std.tree_iterator_base*)h);
		return h;
	}

	/// <summary>
	/// Key order for the label tree is a plain unsigned comparison, so 2 sorts before 10 and equal
	/// keys compare false both ways.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool LessUInt(std.less_uint* h, uint* left, uint* right)
	{
		return *left < *right;
	}

	/// <summary>
	/// Both destroyers free the block whose pointer is the first field.
	/// </summary>
	internal unsafe static void ContainerProxyDestroy(std.container_proxy* h)
	{
		delete((void*)*(int*)h);
	}

	internal unsafe static void OwnedBufferDestroy(std.owned_buffer* h)
	{
		delete((void*)*(int*)h);
	}

	/// <summary>
	/// Frees a subtree by recursing into each node's right child (offset 8) and walking the left
	/// links (offset 0) in the loop, deleting each node after its left link has been read. The walk
	/// stops at a node whose byte at offset 21 is non-zero, the same byte TreeNodeIsNil exposes.
	/// </summary>
	internal unsafe static void TreeErase(std.label_tree* h, std.tree_node* rootnode)
	{
		for (std.tree_node* ptr = rootnode; *(sbyte*)((byte*)rootnode + 21) == 0; rootnode = ptr)
		{
			TreeErase(h, (std.tree_node*)*(int*)((byte*)ptr + 8));
			ptr = (std.tree_node*)*(int*)ptr;
			delete(rootnode);
		}
	}

	/// <summary>
	/// Both return the address of a link slot in the head node: offset 8, the right link, for
	/// TreeRightmost and offset 4, the parent link, for TreeRoot.
	/// </summary>
	internal unsafe static std.tree_node** TreeRightmost(std.label_tree* h)
	{
		return (std.tree_node**)(*(int*)((byte*)h + 4) + 8);
	}

	internal unsafe static std.tree_node** TreeRoot(std.label_tree* h)
	{
		return (std.tree_node**)(*(int*)((byte*)h + 4) + 4);
	}

	internal unsafe static void TreeBufferDestroy(std.tree_buffer* h)
	{
		delete((void*)*(int*)((byte*)h + 4));
	}

	/// <summary>
	/// Node layout used by these accessors: left link at 0, parent at 4, right at 8, key at 12,
	/// color byte at 20 and nil byte at 21.
	/// </summary>
	internal unsafe static uint* TreeNodeKey(std.tree_node* node)
	{
		return (uint*)((byte*)node + 12);
	}

	/// <summary>
	/// Iterators are equal when they point at the same node.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TreeIteratorEquals(std.tree_iterator* h, std.tree_iterator* right)
	{
		return *(int*)h == *(int*)right;
	}

	internal unsafe static std.tree_node* TreeIteratorNode(std.tree_iterator_base* h)
	{
		return (std.tree_node*)*(int*)h;
	}

	internal unsafe static sbyte* TreeNodeIsNil(std.tree_node* node)
	{
		return (sbyte*)((byte*)node + 21);
	}

	internal unsafe static std.tree_node** TreeNodeLeft(std.tree_node* node)
	{
		return (std.tree_node**)node;
	}

	internal unsafe static std.tree_node** TreeNodeParent(std.tree_node* node)
	{
		return (std.tree_node**)((byte*)node + 4);
	}

	internal unsafe static std.tree_node** TreeNodeRight(std.tree_node* node)
	{
		return (std.tree_node**)((byte*)node + 8);
	}

	internal unsafe static void TreeNodeDeallocate(std.tree_node_allocator* h, std.tree_node* ptr, uint count)
	{
		delete(ptr);
	}

	internal unsafe static sbyte* TreeNodeColor(std.tree_node* node)
	{
		return (sbyte*)((byte*)node + 20);
	}

	internal unsafe static uint* LabelPairKey(std.label_pair* value)
	{
		return (uint*)value;
	}

	internal unsafe static std.tree_iterator* TreeIteratorInitConst(std.tree_iterator* h)
	{
		qz((std.tree_iterator_base*)h);
		return h;
	}

	/// <summary>
	/// Copies the pair's two 4-byte fields into dest when dest is non-null. On an exception the
	/// placement delete is called, which frees nothing, and the exception is rethrown.
	/// </summary>
	internal unsafe static void LabelPairInit(std.label_pair_allocator* allocator, std.label_pair* dest, std.label_pair* src)
	{
		std.label_pair* ptr = dest;
		try
		{
			if (dest != null)
			{
				*(int*)dest = *(int*)src;
				*(int*)((byte*)dest + 4) = *(int*)((byte*)src + 4);
			}
		}
		catch
		{
			delete(ptr, dest);
			throw;
		}
	}

	internal unsafe static void SwapBytes(sbyte* left, sbyte* right)
	{
		sbyte b = *left;
		*left = *right;
		*right = b;
	}

	/// <summary>
	/// Converts 8-bit samples to float by dividing by 256, so 0 maps to 0.0 and 255 to 0.99609375,
	/// never reaching 1.0. Each row converts WidthPix * NofChannels samples, then both row pointers
	/// advance by their own NextLineBytes, so either image may have padded rows. The destination
	/// must provide 4 bytes per source sample in each row and at least as many rows as the source.
	/// </summary>
	internal unsafe static void ConvertToFloat(CSVImage ImgSrc, CSVImage ImgDst)
	{
		CSVImageHeader imageHeader = ImgSrc.GetImageHeader();
		byte* ptr = ImgSrc.AccessImageData();
		int nextLineBytes = (int)imageHeader.NextLineBytes;
		CSVImageHeader imageHeader2 = ImgDst.GetImageHeader();
		byte* ptr2 = ImgDst.AccessImageData();
		int nextLineBytes2 = (int)imageHeader2.NextLineBytes;
		for (uint num = 0u; num < imageHeader.HeightPix; num++)
		{
			byte* ptr3 = ptr;
			float* ptr4 = (float*)ptr2;
			for (uint num2 = 0u; num2 < imageHeader.WidthPix * imageHeader.NofChannels; num2++)
			{
				*ptr4 = (float)ptr3[0] / 256f;
				ptr4++;
				ptr3++;
			}

			ptr += nextLineBytes;
			ptr2 += nextLineBytes2;
		}
	}

	/// <summary>
	/// Calls rf, then frees the size buffer pointed to at offset 44 unless that pointer is offset
	/// 48 inside the Mat itself, which is not a separate allocation.
	/// </summary>
	internal unsafe static void MatDestroy(cv.Mat* h)
	{
		rf(h);
		void* ptr = (void*)*(int*)((byte*)h + 44);
		if (ptr != (byte*)h + 48)
		{
			FastFree(ptr);
		}
	}

	/// <summary>
	/// Both parameter types are released through the base IndexParams destructor.
	/// </summary>
	internal unsafe static void KDTreeIndexParamsDestroy(cv.flann.KDTreeIndexParams* h)
	{
		IndexParamsDestroy((cv.flann.IndexParams*)h);
	}

	/// <summary>
	/// Same teardown as MatDestroy. When bit 0 of flags is set, the Mat object itself is then
	/// freed, and h is returned in every case.
	/// </summary>
	internal unsafe static void* MatDelete(cv.Mat* h, uint flags)
	{
		rf(h);
		void* ptr = (void*)*(int*)((byte*)h + 44);
		if (ptr != (byte*)h + 48)
		{
			FastFree(ptr);
		}

		if ((flags & 1u) != 0u)
		{
			delete(h);
		}

		return h;
	}

	internal unsafe static void SearchParamsDestroy(cv.flann.SearchParams* h)
	{
		IndexParamsDestroy((cv.flann.IndexParams*)h);
	}

	/// <summary>
	/// Returns true when __native_dllmain_reason equals uint.MaxValue, or when
	/// __native_vcclrit_reason is anything other than uint.MaxValue. Otherwise it is true only when
	/// the dllmain reason is neither 0 nor 1: reason 1 with the vcclrit reason at uint.MaxValue
	/// gives false, and reason 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CanInitializeNative()
	{
		int result;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			result = 0;
		}
		else
		{
			int num = 1;
			result = num;
		}

		if ((byte)result == 0)
		{
			return true;
		}

		int result2;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			result2 = 0;
		}
		else
		{
			int num = 1;
			result2 = num;
		}

		if ((byte)result2 != 0)
		{
			return true;
		}

		int result3;
		if ((byte)((__native_dllmain_reason == 1) ? 1 : ((uint)((__native_dllmain_reason == 0) ? 1 : 0))) == 0)
		{
			int num = 1;
			result3 = num;
		}
		else
		{
			result3 = 0;
		}

		return (byte)result3 != 0;
	}

	/// <summary>
	/// Wraps both the exception that made loading fail and the one raised while cleaning up after
	/// it.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to the module uninitializer's event, which is how InitializeUninitializer
	/// hooks DomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the native GUID field by field: a 4-byte value at 0, two 2-byte values at 4 and 6,
	/// then the eight bytes 8 to 15, in the System.Guid constructor's argument order.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static Guid ToGuid(_GUID* guid)
	{
		Guid result = new Guid(*(uint*)guid, *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));
		return result;
	}

	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when rx() holds and kg is false, or when ry() holds, ki is false and
	/// __native_startup_state is 0.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		int result;
		if ((rx() && !kg) || (ry() && (!ki) && (int)__native_startup_state == 0))
		{
			int num = 1;
			result = num;
		}
		else
		{
			result = 0;
		}

		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessInitialized()
	{
		return kh;
	}

	/// <summary>
	/// Each reset helper returns one progress field to its starting value and touches no other, so
	/// resetting the module means calling every one of them that applies.
	/// </summary>
	internal static void ResetDomainInitialized()
	{
		domainInitialized = 0;
	}

	internal static void ResetDomainUninitialized()
	{
		domainUninitialized = 0;
	}

	internal static void ResetEntered()
	{
		entered = false;
	}

	internal static void ResetPerAppDomainState()
	{
		perAppDomainState = Progress.State.Uninitialized;
	}

	internal static void ResetNativeVtablesState()
	{
		nativeVtablesState = Progress.State.Uninitialized;
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = Progress.State.Uninitialized;
	}

	internal static void ResetNativeState()
	{
		nativeState = Progress.State.Uninitialized;
	}

	/// <summary>
	/// Records this stage's failure text first, so that if sb throws, whatever reads
	/// GetFailureReason, such as Initialize's handler, reports this stage.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* h)
	{
		SetFailureReason((ModuleFailureInfo*)h, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		sb();
	}

	/// <summary>
	/// Once registration is done, DomainUnload runs on the module's uninitialization event.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void InitializeUninitializer(LanguageSupport* h)
	{
		SetFailureReason((ModuleFailureInfo*)h, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(DomainUnload);
	}

	[SecurityCritical]
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears kg and ki. Only when km is set does it call _cexit, return
	/// __native_startup_state to uninitialized and clear km, so a later call without km set again
	/// skips _cexit.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int UninitializeProcessCallback(void* cookie)
	{
		_exit_callback();
		kg = false;
		if (km)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			km = false;
		}

		ki = false;
		return 0;
	}

	/// <summary>
	/// Runs only after domainInitialized is set, and the Exchange lets just the first caller past.
	/// It then decrements kj and runs the domain's exit callbacks; if the decrement reached 0, ss
	/// runs afterwards.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (domainInitialized != 0 && Interlocked.Exchange(ref domainUninitialized, 1) == 0)
		{
			bool lastDomain = Interlocked.Decrement(ref kj) == 0;
			UninitializeAppDomain();
			if (lastDomain)
			{
				ss();
			}
		}
	}

	/// <summary>
	/// Gives back the kj reference Initialize took when loading fails, with the same decrement,
	/// exit-callback and ss sequence as DomainUnload but without the once flag. An exception from
	/// that teardown is wrapped with the original failure in a nested module load exception; the
	/// bare catch handles non-Exception throws and passes no nested exception.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(LanguageSupport* h, Exception innerException)
	{
		try
		{
			bool lastDomain = Interlocked.Decrement(ref kj) == 0;
			UninitializeAppDomain();
			if (lastDomain)
			{
				ss();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal unsafe static LanguageSupport* LanguageSupportInit(LanguageSupport* h)
	{
		FailureInfoInit((ModuleFailureInfo*)h);
		return h;
	}

	[SecurityCritical]
	internal unsafe static void LanguageSupportDestroy(LanguageSupport* h)
	{
		FailureInfoDestroy((ModuleFailureInfo*)h);
	}

	/// <summary>
	/// Sets a generic failure reason, takes a reference on kj and then runs sp. The increment sits
	/// in the finally block of an empty try inside a constrained region, so a thread abort cannot
	/// land between the increment and setting referenceAdded. That flag tells the handlers whether
	/// Cleanup must give the reference back before the failure is rethrown as ModuleLoadException
	/// with the latest reason.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(LanguageSupport* h)
	{
		bool referenceAdded = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetFailureReason((ModuleFailureInfo*)h, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref kj);
				referenceAdded = true;
			}

			sp(h);
		}
		catch (Exception ex)
		{
			if (referenceAdded)
			{
				Cleanup(h, ex);
			}

			ThrowModuleLoadException(GetFailureReason((ModuleFailureInfo*)h), ex);
		}
		catch
		{
			if (referenceAdded)
			{
				Cleanup(h, null);
			}

			ThrowModuleLoadException(GetFailureReason((ModuleFailureInfo*)h), null);
		}
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores it as a 32-bit value in the first
	/// field. SetFailureReason and GetFailureReason retarget and read that handle and
	/// FailureInfoDestroy frees it, so init has to run first and destroy last.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static ModuleFailureInfo* FailureInfoInit(ModuleFailureInfo* h)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)h = (int)intPtr;
		return h;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FailureInfoDestroy(ModuleFailureInfo* h)
	{
		IntPtr intPtr = new IntPtr(*(int*)h);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)h = 0;
	}

	/// <summary>
	/// Retargets the existing handle to the new text, so only the most recent reason is kept.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ModuleFailureInfo* SetFailureReason(ModuleFailureInfo* h, string failureReason)
	{
		IntPtr intPtr = new IntPtr(*(int*)h);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = failureReason;
		return h;
	}

	[SecuritySafeCritical]
	internal unsafe static string GetFailureReason(ModuleFailureInfo* h)
	{
		IntPtr intPtr = new IntPtr(*(int*)h);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the GCHandle boxed as ValueType, or null when currentHandle is null.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetCurrentHandle()
	{
		if (currentHandle != null)
		{
			IntPtr intPtr = new IntPtr(currentHandle);
			return (ValueType)GCHandle.FromIntPtr(intPtr);
		}

		return null;
	}

	/// <summary>
	/// Clears the raw handle before passing the value to tf.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetCurrentValue(object value)
	{
		currentHandle = null;
		tf(value);
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasCurrentValue()
	{
		int result;
		if (tg() == null)
		{
			result = 0;
		}
		else
		{
			int num = 1;
			result = num;
		}

		return (byte)result != 0;
	}

	/// <summary>
	/// On the first call with no current value, it stores a fresh object through SetCurrentValue
	/// and restarts the count at 0, so the count then becomes 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddReference()
	{
		if (!HasCurrentValue())
		{
			SetCurrentValue(RuntimeHelpers.GetObjectValue(new object()));
			referenceCount = 0;
		}

		referenceCount++;
	}

	/// <summary>
	/// Calls th only when the count drops to exactly 0. A call without a matching AddReference
	/// takes the count below 0, and th is not called for it.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void RemoveReference()
	{
		referenceCount--;
		if (referenceCount == 0)
		{
			th();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AddReferenceAndCheck()
	{
		AddReference();
		return HasCurrentValue();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseReference()
	{
		RemoveReference();
	}

	/// <summary>
	/// Allocates a 128-byte list, stores its encoded address in both kr and ks and 32 in kq, the
	/// same layout as the app-domain fields. Returns 1 when the reference check passes and 0
	/// otherwise.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (AddReferenceAndCheck())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			kr = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			ks = kr;
			kq = 32u;
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Same set-up for the app-domain exit list. It returns 1 even when the reference check fails,
	/// in which case the list fields are left as they were.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (AddReferenceAndCheck())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}

		return 1;
	}

	/// <summary>
	/// Module that contains ThisModule, used to resolve method tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata method token, resolves it in this module and
	/// returns the entry point of the compiled method. The token has to belong to this module.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)GetModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer().ToPointer();
	}
}
