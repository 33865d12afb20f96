using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace HVisuPro.Logic
{
    /// <summary>
    /// Síťové testy zařízení; timeouty v ms z uživatelského nastavení
    /// </summary>
    public static class NetOperation
    {
        /// <summary>
        /// Each request gets its own timeout from the settings.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Stáhne soubor ze zařízení (HTTP GET protocol://address:port/fileName)
        /// </summary>
        /// <param name="responseData">Obsah souboru, null při neúspěchu</param>
        /// <returns>True když zařízení soubor vrátilo</returns>
        public static bool GetStatusFile(string protocol, string address, int port, string fileName, out string responseData)
        {
            responseData = null;
            try
            {
                using (CancellationTokenSource timeout = new CancellationTokenSource(AppSettings.UserSettings.CommunicationTimeoutStatusFile))
                using (HttpResponseMessage response = httpClient.GetAsync($"{protocol}://{address}:{port}/{fileName}", timeout.Token).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }
                    responseData = response.Content.ReadAsStringAsync(timeout.Token).GetAwaiter().GetResult();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Ping zařízení
        /// </summary>
        public static bool VerifyPing(string address)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    return ping.Send(address, AppSettings.UserSettings.CommunicationTimeoutPing).Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// TCP spojení na port zařízení
        /// </summary>
        public static bool VerifyPort(string address, int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(address, port).Wait(AppSettings.UserSettings.CommunicationTimeoutPort);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
