using System;
using System.Text;
using System.Collections.Generic;

namespace prironex.lib.Lexmark
{
    /// <summary>
    /// <para>This class represents the settings of a Lexmark application.</para>
    /// <para>A Lexmark applications settings includes a user and a log configuration.</para>
    /// <para>Access to the user configuration is provided by the 'Get...' and 'Set...' methods.</para>
    /// @ingroup group_lexmark
    /// </summary>
    public class AppSettings
    {
        private Dictionary<string, string> Settings = new Dictionary<string, string>();
        /// <summary>
        /// <para>Creates an instance of this class.</para>
        /// </summary>
        ///
        public AppSettings() { }
        /// <summary>
        /// <para>Converts the individual settings from the psassed string into a dictionary.</para>
        /// </summary>
        /// <param name="ucf">The updated settings of an application.</param>
        public void Parse(string ucf)
        {
            // Blank lines are dropped whatever line endings the text uses.
            String[] lines = ucf.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] parts = line.Split(new char[] { ' ' }, 2);
                // The key ends at the first space; the rest of the line, spaces included, is the
                // value. A line without a space is skipped.
                if (parts.Length == 2)
                {
                    // A key that repeats, within the text or from an earlier Parse, takes the
                    // last value.
                    Settings[parts[0]] = parts[1];
                }
            }
        }
        /// <summary>
        /// <para>Adds a key/value pair to the settings.</para>
        /// <para>If a key already exist it is replaced by the passed value.</para>
        /// </summary>
        /// <param name="key">Some setting</param>
        /// <param name="value">The value of the setting</param>
        public void Add(string key, string value) { Settings[key] = value; }
        /// <summary>
        /// <para>Remove a key/value pair from the settings.</para>
        /// </summary>
        /// <param name="key">Some setting</param>
        public void Remove(string key) { Settings.Remove(key); }
        /// <summary>
        /// <para>Checks if the settings contains the passed key.</para>
        /// </summary>
        /// <param name="key">Some setting</param>
        public bool HasKey(string key) { return Settings.ContainsKey(key); }
        /// <summary>
        /// <para>Get the setting for the passed key.</para>
        /// <para>If the key doesn't exist null is returned.</para>
        /// </summary>
        /// <param name="key">Some setting</param>
        public string Get(string key)
        {
            if (HasKey(key)) { return Settings[key]; }
            else { return null; }
        }
        /// <summary>
        /// <para>Builds a string version of the current settings.</para>
        /// </summary>
        public string Build()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (KeyValuePair<string, string> keyValue in Settings)
            {
                // Dictionary enumeration order is not guaranteed, so the output line order may
                // differ from the parsed input. AppendLine uses Environment.NewLine.
                stringBuilder.AppendLine(keyValue.Key + " " + keyValue.Value);
            }
            return stringBuilder.ToString();
        }
    }
}
