using System.Collections.Generic;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    //Represents a Key Value store to store strings identified by keys (as strings) in a storage.
    public interface IKeyValueStore {
        void SetString(string key, string value);
        void DeleteKey(string key);
        /// <summary>
        /// Keys in the order they were stored, so cached items can be handled oldest first.
        /// </summary>
        IList<string> GetKeysChronologically();
        string GetOldestKey();
        string GetString(string key);
        /// <summary>
        /// Returns orElse in place of a stored value when the key has none.
        /// </summary>
        string GetString(string key, string orElse);
        /// <summary>
        /// Forces pending writes out to storage.
        /// </summary>
        void ForceFlush();
    }
}
