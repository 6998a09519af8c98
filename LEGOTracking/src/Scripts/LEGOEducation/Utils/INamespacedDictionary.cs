namespace LEGO.Tracking.Scripts.LEGOEducation.Utils {
    //Interface for any type that needs to be an intermediary representation of a key-value data structure that can be mangled into a string.
    public interface INamespacedDictionary {
        void Add(string key, string value);
        /// <summary>
        /// Turns all added pairs into one string.
        /// </summary>
        string Flatten();
    }
}
