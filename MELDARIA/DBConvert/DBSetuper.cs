using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace MELDARIA.DBConvert
{
    /// <summary>
    /// IDisposable 인터페이스를 상속하고 있으므로, using 을 사용하여, 쓰면 Dispose()를 콜 할 필요가 없이 편하다.
    /// </summary>
    public partial class DBSetuper : IDisposable
    {
        protected List<IntPtr> m_lstPtr;
        protected List<string> m_lstResultName;
                
        public DBSetuper()
        {
            m_lstPtr = new System.Collections.Generic.List<IntPtr>();
            m_lstResultName = new List<string>();
        }


        #region IDisposable 멤버

        unsafe private void DBDo_Free()
        {
            FreeAllParams();            
            m_pDo = 0;
        }

        private void FreeAllParams()
        {
            if (m_lstPtr !=null)
            {
                foreach (var ptr in m_lstPtr)
                {
                    Marshal.FreeHGlobal(ptr);
                }
                // Clearing after freeing keeps a second call from freeing the same pointers again.
                m_lstPtr.Clear();
            }

        }


        public List<string> GetResultName()
        {
            // Returns the list itself, so callers see later additions and can change it.
            return m_lstResultName;
        }

        public static string GetLocalFileName(string sRemoteFileName)
        {
            // Strips the prefix and extension, so "d2008sp_dsp_abc.edb" gives "abc". A name made
            // only of those two parts splits into nothing and yields null.
            var list = sRemoteFileName.Split(new string [] {"d2008sp_dsp_", ".edb"},  StringSplitOptions.RemoveEmptyEntries);
            if (list.Length > 0)
                return list[0];

            return null;
        }

        public static string GetRemoteFileName(string sLocalFileName)
        {
            // Inverse of GetLocalFileName: "abc" becomes "d2008sp_dsp_abc.edb".
            return string.Format("{0}{1}{2}", "d2008sp_dsp_", sLocalFileName, ".edb");
        }
        protected void AddParam(string sParam)
        {
            // This unmanaged ANSI copy stays allocated until FreeAllParams releases it.
            IntPtr p = Marshal.StringToHGlobalAnsi(sParam);
            m_lstPtr.Add(p);
        }
      
        protected virtual void Dispose(bool aIsDisposing)
        {
            if (aIsDisposing)
            {
          
                DBDo_Free();
            }
            else
            {
                FreeAllParams();
            }
        }


        public void Dispose()
        {
            // Having Dispose(bool) virtual allows subclasses to plug into the
            // behaviour of Dispose() without having to override IDisposable.
            // Alternatively, this could be a protected non-virtual method that
            // calls Dispose(true);GC.SuppressFinalize(this);, and the subclass
            // could override Dispose(bool) to do stuff.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
