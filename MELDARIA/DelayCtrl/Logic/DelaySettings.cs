/*
 * Holds application-wide delay display settings in one instance created when the type initialises.
 * Values are read from the application profile under the DelaySettings section and written back
 * there. Each property setter writes the profile at once, and the DelayUnit and Temperature
 * setters also raise PropertyChanged. The Bind methods carry those two values into WPF elements
 * through one-way bindings. Temperature is stored in the profile as an integer scaled by 1000, and
 * the static tables give tap steps for adjusting delays.
 */
namespace MELDARIA.DelayCtrl.Logic
{
  #region using ...
  using System;
  using System.IO;
  using System.Windows;
  using System.Windows.Data;
  using System.ComponentModel;
  using MELDARIA.WPFHelper;
  #endregion

  public enum TEMPERATURESCALE
  {
    Centigrade = 0,
    Fahrenheit,
  }

  public class DelaySettings : INotifyPropertyChanged
  {
    #region Static Fields ...
    /// <summary>
    /// The profile application name is the executable path's file name without its extension.
    /// </summary>
    private static readonly string m_sAppName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
    private const string m_sKeyName = "DelaySettings";
    /// <summary>
    /// Built once at type initialisation, so the constructor reads the profile a single time.
    /// </summary>
    private static DelaySettings m_instance = new DelaySettings();
    #endregion

    #region DelayUnit ...
    /// <summary>
    /// Registered against DependencyObject. BindDelayUnit sets it on any FrameworkElement.
    /// </summary>
    public static readonly DependencyProperty DelayUnitProperty =
    DependencyProperty.Register("DelayUnit", typeof(DELAYUNIT), typeof(DependencyObject));
    #endregion

    #region Temperature ...
    public static readonly DependencyProperty TemperatureProperty =
    DependencyProperty.Register("Temperature", typeof(Double), typeof(DependencyObject));
    #endregion

    #region Members ...
    private DELAYUNIT m_nDelayUnit;
    private Double m_dTemperature;
    private TEMPERATURESCALE m_nTemperatureScale;
    #endregion

    #region Constructor ...
    DelaySettings()
    {
      try
      {
        // The profile keeps thousandths of a degree as an int. The default 210*100 = 21000 reads
        // as 21.0, and the Temperature setter writes 21.5 as 21500.
        m_dTemperature = (Double)ProfileHelper.GetProfileInt(m_sAppName, m_sKeyName, "DelayTemperature3", 210 * 100) / 1000;

        string sValue = ProfileHelper.GetProfileString(m_sAppName, m_sKeyName, "DelayUnit", DELAYUNIT.meters.ToString());
        // Enum.Parse ignores case here and throws on text that names no member. The catch then
        // logs the error, and any field not yet assigned keeps its zero value: ms for the unit and
        // Centigrade for the scale.
        Object objDelayUnit = Enum.Parse(typeof(DELAYUNIT), sValue, true);
        if (objDelayUnit != null)
          m_nDelayUnit = (DELAYUNIT)objDelayUnit;
        else
          m_nDelayUnit = DELAYUNIT.meters;

        sValue = ProfileHelper.GetProfileString(m_sAppName, m_sKeyName, "TemperatureScale", TEMPERATURESCALE.Centigrade.ToString());
        Object objTemperatureScale = Enum.Parse(typeof(TEMPERATURESCALE), sValue, true);
        if (objTemperatureScale != null)
          m_nTemperatureScale = (TEMPERATURESCALE)objTemperatureScale;
        else
          m_nTemperatureScale = TEMPERATURESCALE.Centigrade;

      }
      catch (Exception exp)
      {
        LoggingHelper.ErrorLog(exp);
      }
    }
    #endregion

    #region Properties ...
    public DELAYUNIT DelayUnit
    {
      get { return m_nDelayUnit; }
      set
      {
        m_nDelayUnit = value;
        ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "DelayUnit", m_nDelayUnit.ToString());
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs("DelayUnit"));
      }
    }
    /// <summary>
    /// DelayHelper reads this as degrees Celsius on every conversion. TemperatureScale does not
    /// enter that formula.
    /// </summary>
    public Double Temperature
    {
      get { return m_dTemperature; }
      set
      {
        m_dTemperature = value;
        ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "DelayTemperature3", Convert.ToInt32(m_dTemperature * 1000).ToString());
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs("Temperature"));
      }
    }
    /// <summary>
    /// Only saved to the profile. Unlike the other two setters, it raises no PropertyChanged.
    /// </summary>
    public TEMPERATURESCALE TemperatureScale
    {
      get { return m_nTemperatureScale; }
      set
      {
        m_nTemperatureScale = value;
        ProfileHelper.WriteProfileString(m_sAppName, m_sKeyName, "TemperatureScale", m_nTemperatureScale.ToString());
      }
    }
    #endregion

    #region Static Methods ...
    public static DelaySettings GetInstance()
    {
      return m_instance;
    }
    #endregion

    #region Methods ...
    /// <summary>
    /// The binding runs one way, from this object to the element. NotifyOnTargetUpdated makes the
    /// element's TargetUpdated event fire whenever DelayUnit changes, so an element can react to a
    /// unit switch.
    /// </summary>
    public void BindDelayUnit(FrameworkElement fwkElement)
    {
      Binding objBinding = new Binding("DelayUnit");
      objBinding.Source = this;
      objBinding.Mode = BindingMode.OneWay;
      objBinding.NotifyOnTargetUpdated = true;

      fwkElement.SetBinding(DelaySettings.DelayUnitProperty, objBinding);
    }
    /// <summary>
    /// Same pattern as BindDelayUnit, carrying Temperature changes into the element.
    /// </summary>
    public void BindTemperature(FrameworkElement fwkElement)
    {
      Binding objBinding = new Binding("Temperature");
      objBinding.Source = this;
      objBinding.Mode = BindingMode.OneWay;
      objBinding.NotifyOnTargetUpdated = true;

      fwkElement.SetBinding(DelaySettings.TemperatureProperty, objBinding);
    }
    #endregion

    #region implement INotifyPropertyChanged ...
    public virtual event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region IDelayIncDelta ...
    /// <summary>
    /// Step sizes in taps. At 48000 per second these are 1 tap, 1 ms, 10 ms and 100 ms.
    /// </summary>
    public static readonly int[] tbDelayIncDelta = new int[] { 1, 48, 480, 4800 };
    /// <summary>
    /// Finer steps for driver alignment: 1 tap, then 1, 2 and 5 ms.
    /// </summary>
    public static readonly int[] tbDriverAlignmentIncDelta = new int[] { 1, 48, 96, 240 };
    #endregion
  } // public class DelaySettings : INotifyPropertyChanged
} // namespace MELDARIA.DelayCtrl.Logic
