/*
 * Holds one DelayObj per RID in a unit's delay table and keeps those objects in step with database
 * writes. The constructor loads every RID, then registers for data adapter notifications on the
 * table. Each time an adapter is created its RowUpdated event is hooked, and each updated row goes
 * to the DelayObj with the same RID. That object re-raises its property changes before the
 * database is told its data changed. Attach and Detach, also reached through EnableUpdate and
 * DisableUpdate, switch this routing on and off. Both QueryDelayObj overloads return enabled
 * objects only.
 */
namespace MELDARIA.DelayCtrl.Logic
{
  #region using ...
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Data.Common;
  using System.Collections.ObjectModel;
  using MELDARIA.LANVEMEX.Data;
  using MELDARIA.WPFHelper;
  #endregion

  public class DelayObjCollection : ObservableCollection<DelayObj>, ISQLRowUpdate
  {
    public DelayObjCollection(UnitIDType nUnitID)
    {
      try
      {
        this.UnitID = nUnitID;

        DataBase objDataBase = DataParam.GetDB(nUnitID);

        // One DelayObj is created for each returned RID, in the returned order.
        int[] arrRIDs = objDataBase.GetInt32Value(DelayObj.TableName, "RID", null);
        foreach (int nRID in arrRIDs)
        {
          this.Add(new DelayObj(nUnitID, nRID));
        }

        Attach();
      }
      catch (Exception exp)
      {
        LoggingHelper.ErrorLog(exp);
				Detach();//注意这里,在异常之前构造函数就返回了，所以对象无法释放，要记得detach
				throw exp;
      }
    } // public DelayObjCollection(UnitIDType nUnitID)

    public UnitIDType UnitID
		{
      get;
      private set;
    }

    /// <summary>
    /// Scans the collection for the row's RID, and a row with no matching object is ignored.
    /// Errors, including a RID value that cannot convert, are logged and not rethrown.
    /// </summary>
    void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
    {
      try
      {
        // 获得当前实例
        int nRID = Convert.ToInt32(e.Row["RID"]);
        DelayObj obj = null;
        foreach (DelayObj item in this)
        {
          if (item.RID == nRID)
          {
            obj = item;
            break;
          }
        }
        if (obj != null)
        {
          obj.OnNotifyDataChanged(e);
          // Raised only when a matching object was found.
          DataParam.GetDB(this.UnitID).OnDataChanged();
        }
      }
      catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
    }
    /// <summary>
    /// e.IsCreated decides between subscribing and unsubscribing. Removal with a newly built
    /// delegate works because delegates compare equal when their target and method match.
    /// </summary>
    void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
    {
      try
      {
        if (e.IsCreated)
        {
          e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
        }
        else
        {
          e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
        }
      }
      catch (Exception exp)
			{
				LoggingHelper.ErrorLog(exp);
			}
    }

    public void Attach()
    {
      DataBase objDataBase = DataParam.GetDB(this.UnitID);

      objDataBase.RegisterNotify(DelayObj.TableName, OnNotifyDataAdapter);
    }
    public void Detach()
    {
      DataBase objDataBase = DataParam.GetDB(this.UnitID);

      objDataBase.UnregisterNotify(DelayObj.TableName, OnNotifyDataAdapter);
    }
		// 在修改参数时避免接受Dataset，所以Dataset由NotifyDataCtrl设置
		#region For NofityDataCtrl ...
		public void EnableUpdate(UnitIDType nUnitID)
		{
			Attach();		
		}
		public void DisableUpdate()
		{
			Detach();
		}
		#endregion

    /// <summary>
    /// Keeps collection order. Returns an empty array when nothing matches.
    /// </summary>
    public DelayObj[] QueryDelayObj(CHAREA nChArea)
    {
      List<DelayObj> arrDelays = new List<DelayObj>();
      foreach (DelayObj objDelay in this)
      {
        if (objDelay.ChArea == nChArea)
        {
					if (objDelay.IsEnabled)
					{
						arrDelays.Add(objDelay);
					}
        }
      }
      return arrDelays.ToArray();
    } // public DelayObj[] QueryDelayObj(CHAREA nChArea)

		/// <summary>
		/// Returns the first enabled object for the area and channel. A disabled match is passed
		/// over and the scan continues, and null is returned if none qualifies.
		/// </summary>
		public DelayObj QueryDelayObj(CHAREA nChArea, int nChannel)
		{
 			foreach (DelayObj objDelay in this)
			{
				if (objDelay.ChArea == nChArea && objDelay.Channel == nChannel)
				{
					if (objDelay.IsEnabled)
					{
       

          return objDelay;
					}
        }
			}

      return null;
		}
  } // public class DelayObjCollection : ObservableCollection<DelayObj>, ISQLRowUpdate
} // namespace MELDARIA.DelayCtrl.Logic
