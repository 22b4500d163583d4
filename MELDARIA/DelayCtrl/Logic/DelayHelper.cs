/*
 * Converts delays between integer tap counts at the FS sample rate and display values in
 * milliseconds or distance units, and hands delay objects to WPF elements. GetDelayValue turns a
 * tap count into a rounded number, GetDelayString formats that number for its unit, and
 * GetDelayPos converts back and clamps to a maximum the caller supplies. Distance conversions read
 * the temperature from the DelaySettings singleton on every call, so a temperature change alters
 * displayed distances while stored taps stay the same. BindDelayObject passes objects to elements
 * that implement the binding interfaces.
 */
namespace MELDARIA.DelayCtrl.Logic
{
	#region using ...
	using System;
  using System.Collections.Generic;
  using System.Windows;
	using MELDARIA.LANVEMEX.Data;
	#endregion

	/// <summary>
	/// DelaySettings stores these member names as text and parses them without regard to case, so
	/// renaming a member changes which saved profiles still load.
	/// </summary>
	public enum DELAYUNIT
  {
    ms = 0
    , meters
    , inches
    , feet
  }

  public class DelayHelper
  {
    /// <summary>
    /// Samples per second. Every conversion treats a delay as a count of taps at this rate, so 48
    /// taps equal 1 ms.
    /// </summary>
    public const double FS = 48000;

    /// <summary>
    /// Returns an empty string for a unit outside the four cases. The decimal places match the
    /// rounding in GetDelayValue: three for ms and metres, one for inches, two for feet. The format
    /// uses the current culture, so the decimal separator can vary.
    /// </summary>
    public static string GetDelayString(int nDelay, DELAYUNIT nDelayUnits, bool bAddUnits)
    {
      string sValue = string.Empty;
      double dValue = GetDelayValue(nDelay, nDelayUnits);
      switch (nDelayUnits)
      {
        case DELAYUNIT.ms:
          sValue = string.Format("{0:F3}", dValue);
          if (bAddUnits)
            sValue += "ms";
          break;
        case DELAYUNIT.meters:
          sValue = string.Format("{0:F3}", dValue);
          if (bAddUnits)
            sValue += "m";
          break;
        case DELAYUNIT.inches:
          sValue = string.Format("{0:F1}", dValue);
          if (bAddUnits)
            sValue += "in.";
          break;
        case DELAYUNIT.feet:
          sValue = string.Format("{0:F2}", dValue);
          if (bAddUnits)
            sValue += "ft";
          break;
      }

      return sValue;
    }
    public static string GetDelayString(int nDelay, DELAYUNIT nDelayUnits)
    {
      return GetDelayString(nDelay, nDelayUnits, false);
    }

    /// <summary>
    /// Rounds by scaling up, converting to int and dividing every case by 1000 at the end.
    /// Convert.ToInt32 rounds halves to even. Example at the default 21 degrees: the velocity is
    /// 331.5 + 0.61*21 = 344.31, and 48 taps in metres give 48*344.31/48000 = 0.34431, scaled to
    /// 344.31, rounded to 344, returned as 0.344.
    /// </summary>
    public static double GetDelayValue(int nDelay, DELAYUNIT nDelayUnits)
		{
			// Speed of sound in m/s from the Celsius temperature.
			double dSoundVelocity = 331.5 + 0.61 * DelaySettings.GetInstance().Temperature;
			double dValue = nDelay;

			switch (nDelayUnits)
      {
        case DELAYUNIT.ms:
					// For 480 taps: 480*1000/48000 = 10 ms, held as 10000 and returned as 10.000.
					dValue = dValue * 1000 / FS;
					dValue = Convert.ToInt32(dValue * 1000);
          break;
        case DELAYUNIT.meters:
					dValue = dValue * dSoundVelocity / FS;
					dValue = Convert.ToInt32(dValue * 1000);
          break;
        case DELAYUNIT.inches:
					dSoundVelocity = dSoundVelocity * 39.36600;
					dValue = dValue * dSoundVelocity / FS;
					// Rounds to tenths, then multiplies by 100 so the shared /1000 leaves one
					// decimal place.
					dValue = Convert.ToInt32(dValue * 10)*100;
          break;
        case DELAYUNIT.feet:
          dSoundVelocity = dSoundVelocity * 3.2790;
					dValue = dValue * dSoundVelocity / FS;
					// Rounds to hundredths. The *10 restores the shared /1000 scale.
					dValue = Convert.ToInt32(dValue * 100)*10;
          break;
      }

      return dValue/1000;
    }

    /// <summary>
    /// Inverse of GetDelayValue. Input of zero or below gives 0, anything at or above the value of
    /// nMaxDelay taps gives nMaxDelay, and an unknown unit gives 0. Example: 10 ms becomes
    /// 10*48000/1000 = 480 taps.
    /// </summary>
    public static int GetDelayPos(double dValue, DELAYUNIT nDelayUnits, int nMaxDelay)
    {
      if (dValue <= 0)
        return 0;

      double dSoundVelocity = 331.5 + 0.61 * DelaySettings.GetInstance().Temperature;
      double dMaxDelay = nMaxDelay;

      switch (nDelayUnits)
      {
        case DELAYUNIT.ms:
          if (dValue >= (dMaxDelay * 1000 / FS))
            return nMaxDelay;
          else
            return Convert.ToInt32(dValue * FS / 1000);
        case DELAYUNIT.meters:
          if (dValue >= (dMaxDelay * dSoundVelocity / FS))
            return nMaxDelay;
          else
            return Convert.ToInt32(dValue * FS / dSoundVelocity);
        case DELAYUNIT.inches:
          // Uses the same factor as GetDelayValue, so a displayed value converts back to its tap
          // count up to rounding.
          dSoundVelocity = dSoundVelocity * 39.36600;
          if (dValue >= (dMaxDelay * dSoundVelocity / FS))
            return nMaxDelay;
          else
            return Convert.ToInt32(dValue * FS / dSoundVelocity);
        case DELAYUNIT.feet:
          dSoundVelocity = dSoundVelocity * 3.2790;
          if (dValue >= (dMaxDelay * dSoundVelocity / FS))
            return nMaxDelay;
          else
            return Convert.ToInt32(dValue * FS / (dSoundVelocity));
      }

      return 0;
    }

  } // public class DelayHelper

  #region BindDelayObject ...
  public interface IBindDelayObject
  {
    void BindObject(IDelayObj objDelay);
  }

  public interface IBindDelayObjects
	{
    void BindObjects(DelayObj[] objDelay);
  }

  public class BindDelayObject
                  {
    /// <summary>
    /// Gives the same object to each element that EnumElements returns for IBindDelayObject under
    /// startElement. The as-check passes over any element that does not implement the interface.
    /// </summary>
    public static void Bind(DelayObj objDelay, FrameworkElement startElement)
		{
      List<FrameworkElement> arrElements = WPFHelper.WPFTreeHelper.EnumElements(startElement, typeof(IBindDelayObject));
      foreach (FrameworkElement fwkElement in arrElements)
      {
        IBindDelayObject objBindedDelay = fwkElement as IBindDelayObject;
        if (objBindedDelay != null)
          objBindedDelay.BindObject(objDelay);
      }
    }
    /// <summary>
    /// Array form of Bind. It looks for IBindDelayObjects and passes the whole array to each match.
    /// </summary>
    public static void Bind(DelayObj[] objects, FrameworkElement startElement)
    {
      List<FrameworkElement> arrElements = WPFHelper.WPFTreeHelper.EnumElements(startElement, typeof(IBindDelayObjects));
      foreach (FrameworkElement fwkElement in arrElements)
      {
        IBindDelayObjects objBindedDelay = fwkElement as IBindDelayObjects;
        if (objBindedDelay != null)
          objBindedDelay.BindObjects(objects);
      }
    }
  }
  #endregion

  #region public interface IDelayObj ...
	/// <summary>
	/// DelayObj implements this on top of its stored table columns.
	/// </summary>
	public interface IDelayObj
  {
		UnitIDType UnitID { get; }
    int Channel { get; }
    BOXTYPE BoxType { get; }

    bool IsEnabled { get; }

    /// <summary>
    /// In DelayObj, writes are clamped to the range 0 to GetMaxDelayTap().
    /// </summary>
    int Delay { get; set; }
    string DelayText { get; }
    string DistanceText { get; }
    bool IsDelayOn { get; set; }
    string DelayOnOffText { get; }
		
    NameBaseObj DelayNameObj { get; }
    bool IsDelayStereo { get; }

    bool IncDelay(int nDelta);
    bool DecDelay(int nDelta);
    int GetMaxDelayTap();

		void NotifyPropertyChange(string sPropertyName);

    void ClearData();
		void Paste(object objClipBoardData);

    DBEntity GetDBEntity();
  }
  #endregion
}
