/*
 * An equalizer graph window variant that takes one channel's data, registers the channel and its
 * points, and draws the channel's graph paths, while its drag-and-drop overrides and SetFocus do
 * nothing. Passing null to the base constructor makes the base skip its own channel setup, point
 * insertion and protection binding; this constructor then rebuilds both lists and repeats the
 * setup itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    public class BoxButtonEQWnd : EQWnd
    {
        #region Constructors
        public BoxButtonEQWnd(EQChnlObj eqChnlData)
            : base(null)

        {
            try
            {
                AllowDrop = true;
                this.MouseLeftButtonDown += new MouseButtonEventHandler(EQPointMouseLeftButtonDown);
                this.MouseMove += new MouseEventHandler(EQPointMouseMove);
                this.MouseLeftButtonUp += new MouseButtonEventHandler(EQPointMouseLeftButtonUp);
                this.GotFocus += new RoutedEventHandler(this.EQPointGotFocus);

                m_lstEQChnl = new System.Collections.Generic.List<EQChnl>();
                m_lstEQPoint = new System.Collections.Generic.LinkedList<EQPoint>();
                if (null != eqChnlData)
                {
                    this.Setup(new EQChnl(this, eqChnlData));
                    // The child count is read once after Setup, so every channel's CreateGraphPath
                    // gets the same index; unlike the base window, this constructor inserts no
                    // EQPoint into Children and does not call EnableEdit.
                    int nIndex = this.Children.Count;
                    foreach (EQChnl eqChnl in m_lstEQChnl)
                    {
                        eqChnl.CreateGraphPath(nIndex);
                    }
                }
            }
            catch( Exception ee )
            {
                LoggingHelper.ErrorLog(ee);
                throw;
            }
        }
        #endregion

        #region Methods (non-static)
        public override void SetFocus(EQPointObj eqObject)
        {
        }

        protected override void EQWnd_DragEnter(object sender, DragEventArgs e)
        {
        }

        protected override void EQWnd_Drop(object sender, DragEventArgs e)
        {
        }

        protected override void EQWnd_DragOver(object sender, DragEventArgs e)
        {
        }
        #endregion
    }
}
