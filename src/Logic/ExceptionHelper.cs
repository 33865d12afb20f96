using Serilog;
using System;
using System.Windows;

namespace HVisuPro.Logic
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Zaloguje výjimku a zobrazí její zprávu uživateli
        /// </summary>
        /// <param name="exception">Výjimka</param>
        /// <param name="silent">true: only logged, no message box</param>
        public static void ProcessException(Exception exception, bool silent)
        {
            Log.Error(exception, exception.Message);

            if (!silent)
            {
                MessageBox.Show(exception.Message, "CHYBA", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
