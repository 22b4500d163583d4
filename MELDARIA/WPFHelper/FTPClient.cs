using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Threading;

namespace MELDARIA.WPFHelper
{
    /// <summary>Progress of an upload: one piece of DataSize bytes written, or a failed write.</summary>
    public class FTPProcessEventArgs : EventArgs
    {
        public FTPProcessEventArgs(bool bSuccess, long nDataSize)
        {
            IsSuccess = bSuccess;
            DataSize = nDataSize;
        }

        public bool IsSuccess { get; private set; }

        public long DataSize { get; private set; }
    }

    /// <summary>End of an upload: success, or the exception that stopped it.</summary>
    public class FTPResultEventArgs : EventArgs
    {
        public FTPResultEventArgs(bool bSuccess, Exception error)
        {
            IsSuccess = bSuccess;
            Error = error;
        }

        public bool IsSuccess { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>FTP transfers on the framework's FtpWebRequest.</summary>
    public static class FTPClient
    {
        private const int g_nBlockSize = 4096;

        /// <summary>
        /// Uploads the stream (binary, anonymous login) to the ftp:// URL on a worker thread and
        /// returns at once. Each block written is reported to dlgProcess, the end to dlgResult,
        /// both posted in order to the dispatcher of the calling thread; the stream is closed
        /// before dlgResult runs. bUsePassive chooses passive mode for the data connection.
        /// </summary>
        public static void UploadFile(
            string sUrl,
            Stream stream,
            EventHandler<FTPResultEventArgs> dlgResult,
            EventHandler<FTPProcessEventArgs> dlgProcess,
            bool bUsePassive)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            Thread thread = new Thread(() =>
            {
                FtpWebRequest request = null;
                FTPResultEventArgs result;
                try
                {
                    request = (FtpWebRequest)WebRequest.Create(sUrl);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.UseBinary = true;
                    request.UsePassive = bUsePassive;
                    request.ContentLength = stream.Length;

                    using (Stream stmRequest = request.GetRequestStream())
                    {
                        byte[] aryBuffer = new byte[g_nBlockSize];
                        int nRead;
                        while ((nRead = stream.Read(aryBuffer, 0, aryBuffer.Length)) > 0)
                        {
                            try
                            {
                                stmRequest.Write(aryBuffer, 0, nRead);
                            }
                            catch (Exception)
                            {
                                if (dlgProcess != null)
                                {
                                    FTPProcessEventArgs argsFail = new FTPProcessEventArgs(false, 0);
                                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => dlgProcess(request, argsFail)));
                                }
                                throw;
                            }
                            if (dlgProcess != null)
                            {
                                FTPProcessEventArgs args = new FTPProcessEventArgs(true, nRead);
                                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => dlgProcess(request, args)));
                            }
                        }
                    }
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                    }
                    result = new FTPResultEventArgs(true, null);
                }
                catch (Exception ex)
                {
                    result = new FTPResultEventArgs(false, ex);
                }
                stream.Close();
                if (dlgResult != null)
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => dlgResult(request, result)));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
