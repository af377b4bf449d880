/*
 * Holds the shared domain contracts: a logging sink that gets a timestamp, level and message, a
 * SettingsService that looks settings up by enum name in an embedded resource set, the
 * IKeyValueStoreService contract for typed stored values with defaults, and the plain Receipt
 * model of weighted text lines.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace MelveDex.Domain
{
    /// <summary>
    /// Members keep their declaration order as values, None = 0 up to Error = 4.
    /// </summary>
    public enum LoggingLevel
    {
        None,
        Trace,
        Debug,
        Warning,
        Error
    }

    public interface ILogService
    {
        void Log(DateTime dateTime, LoggingLevel loggingLevel, string message);
    }

    public enum SettingType
    {
        VersionProperty
    }

    /// <summary>
    /// Reads settings from a resource set of this assembly, such as MelveDex.Domain.Version. Each
    /// setting is the string named after its SettingType.
    /// </summary>
    public class SettingsService
    {
        private readonly ResourceManager resourceManager;

        public SettingsService(string baseName)
        {
            // Resources are looked up in the assembly that holds SettingsService, so baseName must
            // name a resource set embedded there.
            resourceManager = new ResourceManager(baseName, typeof(SettingsService).Assembly);
        }

        public string GetValueString(SettingType settingType)
        {
            // The enum member's name is the resource key, so VersionProperty reads the string
            // named "VersionProperty"; a key that is not in the set gives null.
            return resourceManager.GetString(settingType.ToString());
        }
    }

    public enum ConnectionType
    {
        HTTP,
        TCP
    }

    public interface IKeyValueStoreService
    {
        bool AddOrUpdateString(string key, string val);
        string GetString(string key, string defaultValue = "");
        bool AddOrUpdateInt(string key, int val);
        int GetInt(string key, int defaultValue = 0);
        bool AddOrUpdateDecimal(string key, decimal val);
        decimal GetDecimal(string key, decimal defaultValue = 0);
        bool AddOrUpdateBool(string key, bool val);
        bool GetBool(string key, bool defaultValue = false);
        bool AddOrUpdateConnectionType(string key, ConnectionType val);
        ConnectionType GetConnectionType(string key, ConnectionType defaultValue = ConnectionType.HTTP);
        void ClearValues(List<string> keys);
        void ClearAllSettings();
    }

    public enum TextWeight
    {
        Normal,
        Bold
    }

    public class ReceiptLine
    {
        public string Line { get; set; }
        public TextWeight TextWeight { get; set; }
    }

    public class Receipt
    {
        /// <summary>
        /// Not initialised here, so a Receipt built with new has null Lines until a list is
        /// assigned.
        /// </summary>
        public List<ReceiptLine> Lines { get; set; }
    }
}
