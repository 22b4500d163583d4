/*
 * Keeps the channel data behind the response graph view for one box type. The constructor takes
 * that box type's channels from a shared collection, wraps each in a ResponseChnlObj sharing one
 * GraphCalibration with its own GraphLineInfo, and appends one combined entry built from all of
 * them. When the shared collection is reset, the handler closes and drops these entries, rebuilds
 * them the same way and calls ReplaceView. CreateView hands the entries to a ResponseView, and
 * ViewLoaded binds the helper objects to the loaded element.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.RespCtrl;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;


namespace MELDARIA.LANVEMEX.Manager
{
	public class ResponseManager : MELDARIA.LANVEMEX.Wnd.WindowManagerBase,MELDARIA.LANVEMEX.Wnd.IWindowManager
	{
		public ResponseManager(BOXTYPE nBoxType, EQChnlObjCollection lstEQChnlData)
		{
			try
			{	
				// This collection is separate from the one passed in, which is only queried and
				// watched for resets.
				m_lstEQChnlData = new EQChnlObjCollection((string)null);
				m_liCollection = new GraphLineInfoCollection();

				this.BoxType = nBoxType;

				// The handler acts only on Reset, so Add or Remove on the shared collection leaves
				// these entries unchanged.
				lstEQChnlData.CollectionChanged += new NotifyCollectionChangedEventHandler(lstEQChnlData_CollectionChanged);

				m_grpMinMax = new GraphMinMax();
				m_eqChnlActive = new ActiveEQChnlObject();
				m_gc = new GraphCalibration();

				List<EQChnlObj> lstTarget;

                lstTarget = lstEQChnlData.QueryEQChnlList(this.BoxType);

                foreach (EQChnlObj eqobj in lstTarget)
                {
                    // Both lists grow in step, so index i in each belongs to the same channel and
                    // the combined entry takes the last index in both.
                    m_liCollection.Add(new GraphLineInfo(eqobj.Channel));
                    m_lstEQChnlData.Add(new ResponseChnlObj(eqobj, m_gc));
                }
                m_liCollection.Add(new GraphLineInfo(0)); //마지막 컨트롤은 합성
                m_lstEQChnlData.Add(new SynthesisChnlObj(lstTarget));
						
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				// Logged then rethrown, so a failed build yields no manager.
				throw ex;
			}
		}


		void lstEQChnlData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					EQChnlObjCollection lstData = sender as EQChnlObjCollection;

					if (lstData != null)
					{


						// Every old entry, the combined one included, is closed before the lists
						// are cleared.
						foreach (EQChnlObj ar in m_lstEQChnlData)
						{
							ar.Close();
						}
						m_liCollection.Clear();
						m_lstEQChnlData.Clear();

                        {
                            List<EQChnlObj> lstTarget;

                            lstTarget = lstData.QueryEQChnlList(this.BoxType);
                            // The rebuild adds per-channel entries and the combined curve at the
                            // end, as the constructor does.
                            foreach (EQChnlObj eqobj in lstTarget)
                            {
                                m_liCollection.Add(new GraphLineInfo(eqobj.Channel));
                                m_lstEQChnlData.Add(new ResponseChnlObj(eqobj, m_gc));
                            }
                            m_liCollection.Add(new GraphLineInfo(0)); //마지막 컨트롤은 합성
                            m_lstEQChnlData.Add(new SynthesisChnlObj(lstTarget));
                        }
					}

					// Reached even when the sender is not an EQChnlObjCollection, in which case
					// the old entries stay in place.
					ReplaceView();
				}

			}
			catch (Exception ex)
			{
				// Errors here are logged and not rethrown, unlike in the constructor and
				// ViewLoaded.
				LoggingHelper.ErrorLog(ex);
			}
		}


		public UserControl CreateView()
		{

			// The combined entry keeps the count at one or more, so null comes back only if a
			// rebuild failed after clearing.
			if (m_lstEQChnlData.Count < 1)
				return null;

			ResponseView ctrl = new ResponseView(m_lstEQChnlData);

			return ctrl;
		}

		protected override void ViewLoaded(object sender, RoutedEventArgs e)
		{

			try
			{
				// OriginalSource is the element that raised Loaded; all four helpers search from
				// it for their bind targets.
				FrameworkElement target = e.OriginalSource as FrameworkElement;

				if (target != null)
				{
					m_grpMinMax.SearchBindTarget(target);
					m_gc.SearchBindTarget(target);
					m_liCollection.SearchBindTarget(target);
					m_eqChnlActive.SearchBindTarget(target);
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

				
		#region Properties..


       #region eqControl Data
        public BOXTYPE BoxType
        {
            get;
            private set;
        }
        #endregion
        #region Window Manager interface

        public string BoxName
        {
            // The name is fixed and does not depend on BoxType.
            get { return string.Format("Resp"); }
        }
		#endregion

	#endregion

	#region Members...
		EQChnlObjCollection m_lstEQChnlData;
		GraphMinMax m_grpMinMax;
		GraphCalibration m_gc;
		GraphLineInfoCollection m_liCollection;
		ActiveEQChnlObject m_eqChnlActive;
		#endregion
		}
	}
