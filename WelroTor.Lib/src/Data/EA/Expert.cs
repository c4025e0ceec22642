/*
 * Wraps a parameters hashtable and an inputs hashtable and exposes a few entries as string
 * properties. GetSpecificExpert picks the subclass from the "name" parameter. The subclasses'
 * parameterless constructors create empty tables and then set that name.
 */
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MagicNumFilter;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MultiplyLotSize;
using System.Collections;

namespace WelroTor.Lib.Data.EA
{
    public class Expert
    {
        public Hashtable? Parameters { get; set; }
        public Hashtable? Inputs { get; set; }

        /// <summary>
        /// Getters return null for a missing key or a null table, but setters need the table to
        /// exist. Flags reads through ! and so throws when Parameters is null.
        /// </summary>
        public string? Name { get => (string?)Parameters?["name"]; set => Parameters!["name"] = value; }

        public string? Flags { get => (string?)Parameters!["flags"]; set => Parameters!["flags"] = value; }

        public string? WindowNum { get => (string?)Parameters?["window_num"]; set => Parameters!["window_num"] = value; }

        public string? Info { get => (string?)Inputs?["Info"]; set => Inputs!["Info"] = value; }

        public Expert()
        {
            Parameters = new Hashtable();
            Inputs = new Hashtable();
        }

        protected Expert(Hashtable expertParameters, Hashtable inputs)
        {
            Parameters = expertParameters;
            Inputs = inputs;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "SourceEA" yields SourceEa, while "sourceea" or a
        /// null table yields a plain Expert. The given tables are shared, not copied.
        /// </summary>
        public static Expert GetSpecificExpert(Hashtable parameters, Hashtable inputs)
        {
            var expertName = (string?)parameters?["name"];

            return expertName switch
            {
                "SourceEA" => new SourceEa(parameters, inputs),
                "ReceiverEA" => new ReceiverEa(parameters, inputs),
                _ => new Expert(parameters, inputs),
            };
        }
    }

    public class ReceiverEa : Expert
    {
        public ReceiverEa() => Name = "ReceiverEA";
        public ReceiverEa(Hashtable expertParameters, Hashtable inputs) : base(expertParameters, inputs)
        {
        }
    }

    public class SourceEa : Expert
    {
        public SourceEa() => Name = "SourceEA";

        public SourceEa(Hashtable expertParameters, Hashtable inputs) : base(expertParameters, inputs)
        {
        }
    }
}
