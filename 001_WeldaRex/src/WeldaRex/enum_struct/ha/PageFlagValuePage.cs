namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// HA_Image's section flags and block-table indexes. HA_Image uses this enum, but no file holds
    /// it, so these values are this build's own (README).
    /// </summary>
    public enum PageFlagValuePage
    {
        _NAME = 0, _BUFFER = 1, _INTERPRETER = 2, _FILTER = 3, _VISITOR_INTERPRETER = 4,
        _RESOLVER = 5, _VISITOR_OBJECT = 6, _LOCKER = 7, _NAMES = 8, _PARAM_ERROR = 9,

        STATEMAPPER = 1 << 0, WRAPPERRESOLVER = 1 << 1, DEFINITIONPROPERTY = 1 << 2, GROUPCONTEXT = 1 << 3,
        ERROREXTENSION = 1 << 4, READERFIELD = 1 << 5, PARAMORIGIN = 1 << 6, MESSAGEPAGE = 1 << 7,
        MESSAGEMAPPER = 1 << 8, PARAMERRORS = 1 << 9
    }
}
