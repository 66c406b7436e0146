namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The proxy used to reach the store and the connector API: the system proxy, or the Server
    /// with Username and Password given here. Edited in place by UIProxyWindow.
    /// </summary>
    public class UIProxyModel
    {
        public ProxyMode Mode { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Two modes. The callers name them in several ways: System, Auto, SYSTEM, None, Off,
        /// NoProxy and default(ProxyMode) all mean "use the system proxy"; Custom and Manual mean
        /// "use Server". ToString gives "System" or "Custom", which the settings file stores.
        /// (A struct rather than an enum, because an enum with duplicate names has no fixed
        /// ToString.)
        /// </summary>
        public struct ProxyMode : global::System.IEquatable<ProxyMode>
        {
            private readonly bool _custom;

            private ProxyMode(bool custom) { _custom = custom; }

            public static readonly ProxyMode System = default(ProxyMode);
            public static readonly ProxyMode Custom = new ProxyMode(true);
            public static readonly ProxyMode Auto = System, SYSTEM = System, None = System, Off = System, NoProxy = System;
            public static readonly ProxyMode Manual = Custom;

            public bool Equals(ProxyMode other) => _custom == other._custom;
            public override bool Equals(object obj) => obj is ProxyMode other && Equals(other);
            public override int GetHashCode() => _custom ? 1 : 0;
            public override string ToString() => _custom ? "Custom" : "System";
            public static bool operator ==(ProxyMode a, ProxyMode b) => a._custom == b._custom;
            public static bool operator !=(ProxyMode a, ProxyMode b) => a._custom != b._custom;
        }
    }
}
