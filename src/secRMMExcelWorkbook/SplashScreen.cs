using System;
using System.Threading;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    public enum TypeOfMessage
    {
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// The splash screen shown while a log is read. ShowSplashScreen runs on its own thread; the
    /// status and close calls come from the reading thread, also before the form is shown or after
    /// it is closed.
    /// </summary>
    public static class SplashScreen
    {
        private static readonly object m_objectLock = new object();
        private static SplashScreenForm m_SplashScreenForm = null;
        private static string m_stringStatusText = "";

        public static void ShowSplashScreen(object objectOwner_in)
        {
            SplashScreenForm splashScreenForm = new SplashScreenForm(objectOwner_in as IWin32Window);
            splashScreenForm.Shown += delegate
            {
                lock (m_objectLock)
                {
                    m_SplashScreenForm = splashScreenForm;
                    splashScreenForm.UdpateStatusText(m_stringStatusText);
                }
            };
            try
            {
                splashScreenForm.ShowSplashScreen();
            }
            catch (Exception)
            {
            }
            lock (m_objectLock)
            {
                if (m_SplashScreenForm == splashScreenForm)
                {
                    m_SplashScreenForm = null;
                }
            }
        }

        public static void UdpateStatusText(string stringText_in)
        {
            lock (m_objectLock)
            {
                m_stringStatusText = stringText_in;
                if (m_SplashScreenForm != null)
                {
                    m_SplashScreenForm.UdpateStatusText(stringText_in);
                }
            }
        }

        /// <summary>
        /// Waits up to two seconds for a splash screen that is still on its way, then closes it.
        /// </summary>
        public static void CloseSplashScreen()
        {
            for (int i = 0; i < 20; i++)
            {
                lock (m_objectLock)
                {
                    if (m_SplashScreenForm != null)
                    {
                        m_SplashScreenForm.CloseSplashScreen();
                        m_SplashScreenForm = null;
                        return;
                    }
                }
                Thread.Sleep(100);
            }
        }
    }
}
