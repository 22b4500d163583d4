/*
 * Numbers the kinds of contents with explicit, consecutive values from 0 to 32. No member has a
 * LabeledEnum attribute, unlike many enums in this namespace.
 */
namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// コンテンツの種類
    /// </summary>
    public enum ContentsType
    {
        OnlyOneType = 0,
        CompLeveler = 1,
        CompAll = 2,
        LevelerAll = 3,
        GATE = 4,
        GateAll = 5,
        NOM = 6,
        Ducker = 7,
        FaderAudioIn = 8,
        FaderCobraNetIn = 9,
        FaderAudioBus = 10,
        FaderExtIn = 11,
        FaderCobraNetBus = 12,
        FaderAudioOut = 13,
        FaderCobraNetOut = 14,
        Xover = 15,
        DriverAlignment = 16,
        Compressor = 17,
        /// <summary>
        /// LEVELAREA also has a member named AudioInput, but the numbers differ: 18 here and 1
        /// there. Converting between the two enums by number does not match names.
        /// </summary>
        AudioInput = 18,
        COBRAInput = 19,
        AudioBusPreFader = 20,
        AudioBusPostFader = 21,
        ExtInBusPreFader = 22,
        ExtInBusPostFader = 23,
        CobraNetBusPreFader = 24,
        CobraNetBusPostFader = 25,
        AudioOutput = 26,
        COBRAOutput = 27,
        TotalGain = 28,
        FaderLayer = 29,
        ContactIO = 30,
        MuteAudioOut = 31,
        MuteCobraNetOut = 32
    }
}
