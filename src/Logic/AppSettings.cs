using HVisuPro.Logic.Domain;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace HVisuPro.Logic
{
    /// <summary>
    /// Nastavení aplikace: databáze, licence a uživatelské nastavení
    /// </summary>
    public static class AppSettings
    {
        #region Constants

        /// <summary>
        /// Jedna databáze v pracovní složce; sdílené připojení, protože watchdog a okna ji otevírají současně
        /// </summary>
        public const string DbConnectionString = "Filename=HVisuPro.db;Connection=shared";

        /// <summary>
        /// Licenční soubor od výrobce v pracovní složce
        /// </summary>
        public const string LicenseFileName = "HVisuPro.lic";

        /// <summary>
        /// Status files of a device in the order they are tried: JSON first, then HTML.
        /// </summary>
        public static readonly KeyValuePair<string, StatusFileFormat>[] ExistingStatusFiles =
        {
            new KeyValuePair<string, StatusFileFormat>("status.json", StatusFileFormat.JSON),
            new KeyValuePair<string, StatusFileFormat>("status.htm", StatusFileFormat.HTML)
        };

        #endregion

        #region Properties

        public static DateTime ApplicationStartupTime { get; internal set; }

        public static UserSettings UserSettings { get; internal set; } = new UserSettings();

        public static License License { get; internal set; }

        #endregion

        /// <summary>
        /// Načte uživatelské nastavení a licenci; neplatná licence ukončí start aplikace výjimkou
        /// </summary>
        public static void Initialize()
        {
            ApplicationStartupTime = DateTime.Now;

            using (LiteDatabase db = new LiteDatabase(DbConnectionString))
            {
                // Until settings are saved, the defaults are used; their SaveToDatabase inserts them.
                UserSettings = db.GetCollection<UserSettings>("UserSettings").FindAll().FirstOrDefault() ?? new UserSettings();
            }

            CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(UserSettings.Culture);

            License = LoadLicense();
        }

        private static License LoadLicense()
        {
            if (!File.Exists(LicenseFileName))
            {
                throw new Exception($"Licenční soubor {LicenseFileName} nebyl nalezen. Pro získání licence kontaktujte výrobce.");
            }

            License license;
            try
            {
                license = JsonConvert.DeserializeObject<License>(File.ReadAllText(LicenseFileName));
            }
            catch (Exception)
            {
                license = null;
            }
            if (license == null)
            {
                throw new Exception($"Licenční soubor {LicenseFileName} nelze načíst. Pro získání licence kontaktujte výrobce.");
            }

            if (license.DaysToEndValidity < 0)
            {
                throw new Exception("Platnost licence H-Visu Pro skončila. Pro obnovení licence kontaktujte výrobce.");
            }
            return license;
        }
    }
}
