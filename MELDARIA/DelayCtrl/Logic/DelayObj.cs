/*
 * Wraps one row of the delay table as a bindable object keyed by channel area and channel. Getters
 * read integer columns through the inherited value accessors. Setters write a column back and
 * raise change notifications for every text property derived from it, so bound views refresh
 * together. Each write path keeps the delay between 0 and a tap maximum that depends on the area.
 * When the database reports an updated row, OnNotifyDataChanged re-raises all displayed
 * properties.
 */
namespace MELDARIA.DelayCtrl.Logic
{
  #region using ...
  using System.Collections.Generic;
  using System.Windows;
  using MELDARIA.LANVEMEX.Data;
  #endregion

  public class DelayObj : ParamBaseObj, IDelayObj
  {
    #region Const Fields ...
    public static readonly string TableName = DataParam.TableName.DBDelay.ToString();
    private const DataParam.TableName TableType = DataParam.TableName.DBDelay;
    #endregion

    #region Constructor ...
    public DelayObj(UnitIDType nUnitID, int nRID)
      : base(nUnitID, nRID)
    {
    }
    #endregion

    #region Properties ...
    /// <summary>
    /// Any non-zero ENABLED value counts as enabled.
    /// </summary>
    public bool IsEnabled
    {
      get
      {
        if (this.GetInt32Value("ENABLED", 0) == 0)
          return false;
        else
          return true;
      }
    }
		
		public int Delay
    {
      get { return this.GetInt32Value("DELAY", 0); }
      set
      {
				// 限制区间，避免DSP参数过大
        if (value < 0)
          value = 0;
        else if (value > this.GetMaxDelayTap())
          value = this.GetMaxDelayTap();

				this.SetInt32Value("DELAY", value);

        // DelayText and DistanceText are computed from DELAY, so they are re-raised here too or
        // bound text would go stale.
        this.NotifyPropertyChange("Delay");
        this.NotifyPropertyChange("DelayText");
        this.NotifyPropertyChange("DistanceText");
      }
    }

    public string DelayText
    {
      get { return DelayHelper.GetDelayString(this.Delay, DELAYUNIT.ms); }
    }
    public string DistanceText
    {
      // Follows the unit and temperature in DelaySettings, but a change to those settings raises
      // no notification from this object.
      get { return DelayHelper.GetDelayString(this.Delay, DelaySettings.GetInstance().DelayUnit); }
    }

    public bool IsDelayOn
    {
      get
      {
        if (this.GetInt32Value("DELAYON", 0) == 0)
          return false;
        else
          return true;
      }
      set 
      {
				// Stored as 1 or 0. DelayOnOffText is notified as well because it is derived from
				// this flag.
				this.SetInt32Value("DELAYON", value ? 1 : 0);

				this.NotifyPropertyChange("IsDelayOn");
				this.NotifyPropertyChange("DelayOnOffText");
			}
    }
    public string DelayOnOffText
    {
      get
      {
				if (this.IsDelayOn == false)
          return "Off";
        else
          return "On";
      }
    }
		
		public NameBaseObj DelayNameObj
    {
      get { return this.NameObj; }
    }
    public bool IsDelayStereo
    {
      get { return this.IsStereo; }
    }
    #endregion

    #region override methods ...
    /// <summary>
    /// The AudioBus area maps to BUS_DELAY, and every other area maps to NCM_DELAY.
    /// </summary>
    protected override BOXTYPE GetBoxType()
    {
      CHAREA nChArea = this.GetChArea();
      if (nChArea == CHAREA.AudioBus)
        return BOXTYPE.BUS_DELAY;
      else
        return BOXTYPE.NCM_DELAY;
    }

    protected override string GetTableName()
    {
      return DelayObj.TableName;
    }

    public override void OnNotifyDataChanged(object state)
    {
      this.NotifyPropertyChange("Delay");
      this.NotifyPropertyChange("DelayText");
      this.NotifyPropertyChange("DistanceText");
      this.NotifyPropertyChange("IsDelayOn");
      this.NotifyPropertyChange("DelayOnOffText");
    }

    /// <summary>
    /// Database writes locate the row by channel area plus channel, not by RID.
    /// </summary>
    public override Dictionary<string, object> GetWhereObj()
    {
      Dictionary<string, object> objWhereColumns = new Dictionary<string, object>();
      objWhereColumns["CHAREA"] = this.ChArea;
      objWhereColumns["CH"] = this.Channel;

      return objWhereColumns;
    }
    #endregion

    #region Update Methods ...
    /// <summary>
    /// Returns true only when the stored value changed. At the maximum, or with a delta of 0,
    /// nothing is written and no notification fires. Example: 65000 + 480 on a non-bus channel
    /// clamps to 65279.
    /// </summary>
    public bool IncDelay(int nDelta)
    {
      int nValue = this.Delay;
      nValue += nDelta;
      if (nValue > this.GetMaxDelayTap())
        nValue = this.GetMaxDelayTap();

      if (this.Delay != nValue)
      {
				this.Delay = nValue;
        return true;
      }

      return false;
    }
    /// <summary>
    /// Mirror of IncDelay with a floor of 0: 30 - 48 gives 0, and at 0 it returns false.
    /// </summary>
    public bool DecDelay(int nDelta)
    {
      int nValue = this.Delay;
      nValue -= nDelta;
      if (nValue < 0)
        nValue = 0;

      if (this.Delay != nValue)
      {
				this.Delay = nValue;
        return true;
      }

      return false;
    }
		
    /// <summary>
    /// Bus delays have the smaller ceiling. Through DelayHelper, 65279 taps display as 1359.979 ms
    /// and 32495 taps as 676.979 ms.
    /// </summary>
    public int GetMaxDelayTap()
    {
      if (this.ChArea == CHAREA.AudioBus)
        return 32495;
      else
        return 65279;
    }

		/// <summary>
		/// Each assignment goes through its setter, so both sets of notifications fire.
		/// </summary>
		public void ClearData()
		{				
			this.Delay = 0;
      this.IsDelayOn = false;
    }
		
		/// <summary>
		/// Clipboard data that is not a DBDelayEnt is ignored. DELAY is capped at this channel's
		/// maximum because the source may have a higher ceiling, for example a non-bus value pasted
		/// onto a bus. Both columns are written in one SetInt32Values call.
		/// </summary>
		public void Paste(object objClipBoardData)
		{
			LANVEMEX.Data.DBDelayEnt objDelay = objClipBoardData as LANVEMEX.Data.DBDelayEnt;
			if (objDelay != null)
			{
				Dictionary<string, object> objItemColumns = new Dictionary<string, object>();

        int nDelay = objDelay.DELAY;
        if (nDelay > this.GetMaxDelayTap())
          nDelay = this.GetMaxDelayTap();
        objItemColumns["DELAY"] = nDelay;
        objItemColumns["DELAYON"] = objDelay.DELAYON;

        this.SetInt32Values(objItemColumns);
			} // if (objDelay !=null)
		} // public void Paste(object objClipBoardData)
		#endregion

    #region implement IDelayObj ...
    /// <summary>
    /// The explicit interface members forward to the inherited members.
    /// </summary>
    UnitIDType IDelayObj.UnitID
    {
      get { return this.UnitID; }
    }

    BOXTYPE IDelayObj.BoxType
    {
      get { return this.BoxType; }
    }

    void IDelayObj.NotifyPropertyChange(string e)
    {
      this.NotifyPropertyChange(e);
    }

    DBEntity IDelayObj.GetDBEntity()
    {
      return this.GetDBEntity();
    }
    #endregion
  }
} // namespace MELDARIA.DelayCtrl.Logic
