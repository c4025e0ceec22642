namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime.Models
{    public partial class Session { public enum Locations
    {
        /// <summary>
        /// The trading session regions that the cities below belong to.
        /// </summary>
        None,
        Pacific,
        Asian,
        European,
        American
    }

    /// <summary>
    /// Custom and None come before the cities, so Custom has the value 0. The comment on each city
    /// names its session.
    /// </summary>
    public enum Сities
    {
        Custom,
        None,
        /// <summary>
        /// Pacific
        /// </summary>
        Wellington,
        /// <summary>
        /// Pacific
        /// </summary>
        Sydney,
        /// <summary>
        /// Asian
        /// </summary>
        HongKong,
        /// <summary>
        /// Asian
        /// </summary>
        Singapore,
        /// <summary>
        /// Asian
        /// </summary>
        Tokyo,
        /// <summary>
        /// European
        /// </summary>
        Frankfurt,
        /// <summary>
        /// European
        /// </summary>
        Zurich,
        /// <summary>
        /// European
        /// </summary>
        Paris,
        /// <summary>
        /// European
        /// </summary>
        London,
        /// <summary>
        /// American
        /// </summary>
        NewYork,
        /// <summary>
        /// American
        /// </summary>
        Chicago
    }

}
}
