// Stand-in for the image processing part (SVIP_*) of the maker's native SDK: lens distortion
// correction. Nothing in the code initialises a correction (no init call exists), so the
// correction is the identity: the source is copied to the destination.
internal partial class Module1
{
	internal static unsafe int SVIP_DeInitDistortionCorr(void* hAlgo)
	{
		return SV_OK;
	}

	internal static unsafe int SVIP_DoDistortionCorr(void* hAlgo, long hSrc, long hDst)
	{
		return SVIMG_CopyImage(hDst, hSrc);
	}
}
