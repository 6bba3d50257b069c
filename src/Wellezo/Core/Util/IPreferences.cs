namespace Wellezo.Core.Util
{
    /// <summary>
    /// Tag interface that holds the PlayerPreferences methods. Used to get access
    /// to the specific versions, like ZipPreferences or
    /// PPPPreferences.
    /// </summary>
    public interface IPreferences
    {
        /// <summary>
        /// Gets an integer preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="defaultVal">The value to return if the key isn't set</param>
        /// <returns>Returns the value or default</returns>
        int GetInt(string key, int defaultVal = 0);

        /// <summary>
        /// Gets a long preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="defaultVal">The value to return if the key isn't set</param>
        /// <returns>Returns the value or default</returns>
        long GetLong(string key, long defaultVal = 0);

        /// <summary>
        /// Gets a float preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="defaultVal">The value to return if the key isn't set</param>
        /// <returns>Returns the value or default</returns>
        float GetFloat(string key, float defaultVal = 0);

        /// <summary>
        /// Gets a string preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="defaultVal">The value to return if the key isn't set</param>
        /// <returns>Returns the value or default</returns>
        string GetString(string key, string defaultVal = "");

        /// <summary>
        /// Sets an integer preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="val">The value to set</param>
        void SetInt(string key, int val);

        /// <summary>
        /// Sets a long preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="val">The value to set</param>
        void SetLong(string key, long val);

        /// <summary>
        /// Sets a float preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="val">The value to set</param>
        void SetFloat(string key, float val);

        /// <summary>
        /// Sets a string preference
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <param name="val">The value to set</param>
        void SetString(string key, string val);

        /// <summary>
        /// Returns true if the specified key has been set
        /// </summary>
        /// <param name="key">The preference key</param>
        /// <returns>Returns true if the key has been set</returns>
        bool HasKey(string key);

        /// <summary>
        /// Removes the specifed preference
        /// </summary>
        /// <param name="key">The preference key</param>
        void DeleteKey(string key);

        /// <summary>
        /// Removes all preferences
        /// </summary>
        void DeleteAll();

        /// <summary>
        /// Saves the preferences to disk
        /// </summary>
        void Save();
    }
}
