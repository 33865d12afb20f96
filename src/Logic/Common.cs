using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace HVisuPro.Logic
{
    /// <summary>
    /// Informace o prostředí počítače
    /// </summary>
    public static class Common
    {
        public static string GetOsVersion()
        {
            return RuntimeInformation.OSDescription;
        }

        /// <summary>
        /// Spustí "java -version"
        /// </summary>
        /// <param name="javaInfo">Výpis Javy, nebo důvod, proč ji nelze spustit</param>
        /// <returns>True když se Java spustila</returns>
        public static bool VerifyJavaInstallation(out string javaInfo)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("java", "-version")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process java = Process.Start(startInfo))
                {
                    // Java prints its version to the error output.
                    javaInfo = java.StandardError.ReadToEnd() + java.StandardOutput.ReadToEnd();
                    java.WaitForExit();
                }
                return true;
            }
            catch (Exception ex)
            {
                javaInfo = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Síťová rozhraní a jejich adresy
        /// </summary>
        public static string GetIPConfig()
        {
            StringBuilder ipConfig = new StringBuilder();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                ipConfig.AppendLine($"{networkInterface.Name} ({networkInterface.Description}) - {networkInterface.OperationalStatus}");
                foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    ipConfig.AppendLine($"    {address.Address}");
                }
            }
            return ipConfig.ToString();
        }

        /// <summary>
        /// Otevře okno Windows "Síťová připojení"
        /// </summary>
        public static void OpenNetworkConnections()
        {
            Process.Start(new ProcessStartInfo("ncpa.cpl") { UseShellExecute = true });
        }
    }
}
