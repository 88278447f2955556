/*
 * Defines three int-backed enumerations of fixed numeric codes; the filter-type enumeration places
 * its members in separate numbered blocks.
 */
namespace PelvoRix
{
    public enum __MIDL___MIDL_itf_HDX4MediaConverter_0001_0080_0003 : int
    {
        eEBPPS_NONE = 0,
        eEBPPS_ONE = 1,
        eEBPPS_TWO = 2,
        eEBPPS_MULTI = 3
    }

    public enum __MIDL___MIDL_itf_HDX4MediaConverter_0001_0080_0004 : int
    {
        eEBPSM_NONE = 0,
        eEBPSM_STEREO = 1,
        eEBPSM_JSTEREO = 2,
        eEBPSM_MONO = 3,
        eEBPSM_5_1 = 4,
        eEBPSM_7_1 = 5
    }

    public enum EBEProcessingFilterType : int
    {
        /// <summary>
        /// At -1, NONE lies below every block's start value.
        /// </summary>
        EEBPFT_NONE = -1,
        EEBPFT_AUDIO_BEGIN = 0,
        EEBPFT_AUDIO_NORMALIZER_AUTO = EEBPFT_AUDIO_BEGIN + 1,
        EEBPFT_VIDEO_BEGIN = 1000,
        /// <summary>
        /// Video members are offsets from the block start of 1000, so ENHANCER is 1001 and the 3D
        /// member is 1004.
        /// </summary>
        EEBPFT_VIDEO_ENHANCER = EEBPFT_VIDEO_BEGIN + 1,
        EEBPFT_VIDEO_SEPIA = EEBPFT_VIDEO_BEGIN + 2,
        EEBPFT_VIDEO_ROTATE = EEBPFT_VIDEO_BEGIN + 3,
        EEBPFT_VIDEO_3D = EEBPFT_VIDEO_BEGIN + 4,
        EEBPFT_SUBPICTURE_BEGIN = 2000,
        EEBPFT_OTHER_BEGIN = 3000
    }
}
