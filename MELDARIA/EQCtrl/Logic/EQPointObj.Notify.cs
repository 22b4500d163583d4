/*
 * Property names that EQPointObj and its subclasses pass with PropertyChanged. WPF bindings look
 * properties up by name, so each string has to match the public property it stands for, as
 * EQPoint's binding of "EQValue" to its EQValueProperty shows; a name that matches no property
 * updates nothing.
 */
namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Names of the properties that EQPointObj and its subclasses raise PropertyChanged for.
    /// </summary>
    public partial class EQPointObj
    {
        protected const string NOTIFYECOBJPROPERTYNAMES_EQVALUE = "EQValue";
        protected const string NOTIFYECOBJPROPERTYNAMES_FILTERTYPE = "FilterType";
        protected const string NOTIFYECOBJPROPERTYNAMES_FILTERTYPETEXT = "FilterTypeText";
        protected const string NOTIFYECOBJPROPERTYNAMES_FREQTEXT = "FreqText";
        protected const string NOTIFYECOBJPROPERTYNAMES_GAINTEXT = "GainText";
        protected const string NOTIFYECOBJPROPERTYNAMES_QTEXT = "QText";
        protected const string NOTIFYECOBJPROPERTYNAMES_FILTERONOFFTEXT = "FilterOnOffText";
        protected const string NOTIFYECOBJPROPERTYNAMES_ISFILTERON = "IsFilterOn";
        protected const string NOTIFYECOBJPROPERTYNAMES_POLARITYTEXT = "PolarityText";
        protected const string NOTIFYECOBJPROPERTYNAMES_POLARITYIVERT = "IsPolarityInverse";
        protected const string NOTIFYECOBJPROPERTYNAMES_DELAYTEXT = "DelayText";
        protected const string NOTIFYECOBJPROPERTYNAMES_DISTANCETEXT = "DistanceText";
        protected const string NOTIFYECOBJPROPERTYNAMES_DELAYON = "IsDelayOn";
        protected const string NOTIFYECOBJPROPERTYNAMES_DELAYONOFFTEXT = "DelayOnOffText";
    }
}
