/*
 * Describes either a named trading session, with a region and fixed daily start and end times, or
 * a custom window built from arbitrary times. The nested Cities class holds localized display
 * names. ToString maps the session's Сities value to one of those names, or to Custom.
 */
using System;
using Common.Localization;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.CopyAtSpecificTime.Models
{
    public partial class Session : ILocalizationNode
    {
        public static LocalizationItem Custom = new LocalizationItem("Custom");

        public class Cities : LocalizationNode
        {
            public static LocalizationItem None = new LocalizationItem("None");
            public static LocalizationItem Wellington = new LocalizationItem("Wellington");
            public static LocalizationItem Sydney = new LocalizationItem("Sydney");
            public static LocalizationItem HongKong = new LocalizationItem("Hong Kong", "HongKong");
            public static LocalizationItem Singapore = new LocalizationItem("Singapore");
            public static LocalizationItem Tokyo = new LocalizationItem("Tokyo");
            public static LocalizationItem Frankfurt = new LocalizationItem("Frankfurt");
            public static LocalizationItem Zurich = new LocalizationItem("Zurich");
            public static LocalizationItem Paris = new LocalizationItem("Paris");
            public static LocalizationItem London = new LocalizationItem("London");
            public static LocalizationItem NewYork = new LocalizationItem("New York","NewYork");
            public static LocalizationItem Chicago = new LocalizationItem("Chicago");
        }

        public Сities City { get; }
        public Locations Location { get; }
        public DateTime Start { get; }
        public DateTime End { get; }

        
        /// <summary>
        /// Cities without a region listed below, None included, get Locations.None.
        /// </summary>
        public Session(Сities city)
        {
            City = city;
            Location = city switch
            {
                Сities.Tokyo => Locations.Asian,
                Сities.HongKong => Locations.Asian,
                Сities.Singapore => Locations.Asian,
                Сities.London => Locations.European,
                Сities.Paris => Locations.European,
                Сities.Frankfurt => Locations.European,
                Сities.Zurich => Locations.European,
                Сities.NewYork => Locations.American,
                Сities.Chicago => Locations.American,
                Сities.Wellington => Locations.Pacific,
                Сities.Sydney => Locations.Pacific,
                _ => Locations.None
            };

            // Parsing a time-only string yields that time on the current date. The millisecond
            // suffixes keep sessions that share an end time apart by start time. Without them, a
            // saved Paris window (08:00–17:00) would match London first in the view model's
            // lookup.
            Start = DateTime.Parse(City switch
            {
                Сities.Tokyo => "00:00",
                Сities.HongKong => "01:00:00.001",
                Сities.Singapore => "01:00:00.002",
                Сities.London => "08:00:00.001",
                Сities.Paris => "08:00:00.002",
                Сities.Frankfurt => "08:00:00.003",
                Сities.Zurich => "08:00:00.004",
                Сities.NewYork => "14:30:00.001",
                Сities.Chicago => "14:30:00.002",
                Сities.Wellington => "21:00",
                Сities.Sydney => "23:00",
                _ => "00:00"
            });

            // Wellington (21:00 to 06:00) and Sydney (23:00 to 08:00) end earlier in the day than
            // they start, so End is not after Start for these windows. None gives 00:00 to 00:00.
            End = DateTime.Parse(City switch
            {
                Сities.Tokyo => "09:00",
                Сities.HongKong => "10:00",
                Сities.Singapore => "10:00",
                Сities.London => "17:00",
                Сities.Paris => "17:00",
                Сities.Frankfurt => "17:00",
                Сities.Zurich => "17:00",
                Сities.NewYork => "23:30",
                Сities.Chicago => "23:30",
                Сities.Wellington => "06:00",
                Сities.Sydney => "08:00",
                _ => "00:00"
            });
        }

        /// <summary>
        /// Keeps the given times exactly as passed, with no region.
        /// </summary>
        public Session(DateTime start, DateTime end)
        {
            City = Сities.Custom;
            Location = Locations.None;
            Start = start;
            End = end;
        }

        public override string ToString()
        {
            // Each branch yields a LocalizationItem converted to the string return type. Values
            // not listed, None included, show the None label.
            return City switch
            {
                Сities.Tokyo => Cities.Tokyo,
                Сities.HongKong => Cities.HongKong,
                Сities.Singapore => Cities.Singapore,
                Сities.London => Cities.London,
                Сities.Paris => Cities.Paris,
                Сities.Frankfurt => Cities.Frankfurt,
                Сities.Zurich => Cities.Zurich,
                Сities.NewYork => Cities.NewYork,
                Сities.Chicago => Cities.Chicago,
                Сities.Wellington => Cities.Wellington,
                Сities.Sydney => Cities.Sydney,
                Сities.Custom => Custom,
                _ => Cities.None
            };
        }
    }
}
