/*
 * Builds one bindable row for each channel on either the input side or the output side, and reads
 * back the use chosen for each row as a code. Attach walks the parameter's channel dictionary and
 * keeps only the areas that belong to the requested side. It gives each kept row a running 1-based
 * number and a use code of 1, 2 or 3, and ChannelUseInfo turns that code into the choice that
 * starts checked. GetResult reverses that mapping from the checked flags, keyed by each row's
 * ChannelAttribute.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig 
{
    /// <summary>
    /// チャンネルの使用状態情報コレクション
    /// </summary>
    public class ChannelUseCollection : ObservableCollection<ChannelUseInfo>
    {
        /// <summary>
        /// bOutput picks the side for the whole collection, so one instance never mixes input and
        /// output rows.
        /// </summary>
        public ChannelUseCollection(UnitConfigParam ucp, bool bOutput)
        {
            m_ucp = ucp;
            this.Clear();
            Attach(ucp, bOutput);
        }

        /// <summary>
        /// 項目の追加を行う
        /// </summary>
        /// <param name="ucp"></param>
        /// <param name="bOutput"></param>
        private void Attach(UnitConfigParam ucp, bool bOutput)
        {
            // Counts only the rows that are added, so channels skipped for other areas leave no
            // gaps. Three kept channels are numbered 1, 2 and 3 wherever they sit among the
            // dictionary entries.
            int nChannel = 1;

            //To get CHANNEL_INFO
            foreach (var kvpChannelInfo in ucp.ChannelInfo as Dictionary<ChannelAttribute, ChannelInfo>)
            {
                // Channels whose area is None never produce a row on either side.
                if (kvpChannelInfo.Value.ChArea != CHAREA.None)
                {
                    int nChUse = 0;
                    Visibility nVisibilityExtIn = Visibility.Visible;
                    Visibility nVisibilityMonitor = Visibility.Visible;

                    // Inputs are listed as audio, external input or monitor input by their area.
                    if (bOutput == false)
                    {
                        bool bGet = false;
                        // The use code matches the area: 1 for audio input, 2 for external input,
                        // 3 for monitor input. Both optional choices stay visible on input rows.
                        switch (kvpChannelInfo.Value.ChArea)
                        {
                            case CHAREA.Input:
                                #region "CHAREA_AUDIO_IN_ANALOG"
                                bGet = true;
                                nChUse = 1;
                                #endregion
                                break;
                            case CHAREA.ExtInBus:
                                #region "CHAREA_EXT_IN_ANALOG"
                                bGet = true;
                                nChUse = 2;
                                #endregion
                                break;
                            case CHAREA.MonitorInput:
                                #region "CHAREA_OTHER_AUDIO_IN"
                                bGet = true;
                                nChUse = 3;
                                #endregion
                                break;
                            default:
                                break;
                        }

                        //追加
                        if (bGet)
                        {
                            this.Add(new ChannelUseInfo(bOutput,kvpChannelInfo.Key, nChannel, ChannelAssign.GetTitle(kvpChannelInfo.Key), nChUse, nVisibilityExtIn, nVisibilityMonitor));
                            nChannel++;
                        }
                    }
                    else
                    {
                        #region "bOutput=true"
                        // Outputs only ever hide the external-input choice. Other areas produce
                        // no row.
                        bool bGet = false;
                        // Outputs use only codes 1 and 3, so no output row starts with the
                        // external-input choice checked.
                        switch (kvpChannelInfo.Value.ChArea)
                        {
                            case CHAREA.Output:
                                #region "CHAREA_AUDIO_OUT_ANALOG"
                                bGet = true;
                                nChUse = 1;
                                nVisibilityExtIn = Visibility.Hidden;
                                #endregion
                                break;
                            case CHAREA.MonitorOutput:
                                #region "CHAREA_OTHER_AUDIO_OUT"
                                bGet = true;
                                nChUse = 3;
                                nVisibilityExtIn = Visibility.Hidden;

                                #endregion
                                break;
                            default:
                                break;
                        }

                        //追加
                        if (bGet)
                        {
                            this.Add(new ChannelUseInfo(bOutput, kvpChannelInfo.Key, nChannel, ChannelAssign.GetTitle(kvpChannelInfo.Key), nChUse, nVisibilityExtIn, nVisibilityMonitor));
                            nChannel++;
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// 使用状態結果を取得
        /// </summary>
        /// <returns></returns>
        public Dictionary<ChannelAttribute, int> GetResult()
        {
            Dictionary<ChannelAttribute, int> rValue = new Dictionary<ChannelAttribute, int>();

            // Codes mirror those of Attach. The first checked flag, taken in the order audio,
            // external input, monitor, decides the code.
            int nUseKind = 0;
            foreach (var kvpChannelUse in this)
            {
                #region "状態確認"
                if (kvpChannelUse.IsAudioSelected == true)
                {
                    nUseKind = 1;
                }
                else if (kvpChannelUse.IsExtInSelected == true)
                {
                    nUseKind = 2;
                }
                else if(kvpChannelUse.IsMonitorSelected == true)
                {
                    nUseKind = 3;
                }
                #endregion

                // Assigning through the indexer means a repeated attribute keeps the last row's
                // code instead of throwing.
                rValue[kvpChannelUse.ChannelAttribute] = nUseKind;
            }

            return rValue;
        }

        #region "private定義"

        UnitConfigParam m_ucp;
        #endregion
    }
}
