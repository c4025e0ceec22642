/*
 * A settings control edits how many times an order is retried and the delay between retries. The
 * constructor copies those two values from the receiver data into a view model, which also picks
 * its three preset Volume values by EA type. Save later fetches the receiver data again from the
 * terminal it is given and writes the two bound values back as integers.
 */
using System.Collections.Generic;
using System.Reflection;
using WelroTor.Lib.UI.Controls.Settings.Models;
using Common.Dependency.Terminal;
using Common.Localization;
using Common.Primitives.Enums;
using WelroTor.Lib.Data.Expert.Receiver;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.MaxTriesNumber
{
    public partial class MaxTriesNumber : ILocalizationNode, ISettingControl
    {
        public static LocalizationItem Label = new LocalizationItem(
            "Max number of attempts to execute the order if the trading terminal cannot open the order:", nameof(Label));

        public static LocalizationItem Numeric = new LocalizationItem("Tries:", nameof(Numeric));
        public static LocalizationItem Interval = new LocalizationItem("Milliseconds:", nameof(Interval));

        public static LocalizationItem HelpQuestions =
            new LocalizationItem("Interval between attempts.", nameof(HelpQuestions));

        /// <summary>
        /// The role argument is ignored, and the tags come from the type that declares this method,
        /// which is found at run time through reflection.
        /// </summary>
        public static new List<SearchItem> GetTags(RoleType _ = new RoleType())
        {
            return Helpers.ParseTags(MethodBase.GetCurrentMethod().DeclaringType);
        }

        #region Properties

        /// <summary>
        /// This is null if DataContext is later set to anything other than a
        /// MaxTriesNumberViewModel, and Save relies on it still being the view model created in the
        /// constructor.
        /// </summary>
        public MaxTriesNumberViewModel Context => DataContext as MaxTriesNumberViewModel;

        #endregion

        public MaxTriesNumber(BaseReceiverData data)
        {
            InitializeComponent();
            // Only EaType, NumberOfTries and IntervalBetweenAttempts are read here; Save writes
            // back only the last two.
            DataContext = new MaxTriesNumberViewModel(data.EaType, data.NumberOfTries, data.IntervalBetweenAttempts);
        }

        /// <summary>
        /// The doubles from the view model are truncated toward zero when cast to int. Example: 2.9
        /// tries is stored as 2, and 150.7 ms is stored as 150.
        /// </summary>
        public bool Save(ITerminalViewModel terminal)
        {
            // Save writes to the data it gets from the terminal passed in, which need not be the
            // same object the constructor read from.
            var data = Helpers.GetData<BaseReceiverData>(terminal);
            data.NumberOfTries = (int)Context.NumericValue;
            data.IntervalBetweenAttempts = (int) Context.IntervalBetweenAttempts;
            // Save returns true on every path.
            return true;
        }
    }

    public class MaxTriesNumberViewModel : BaseViewModel
    {
        private double _numericValue;

        #region Properties

        public double NumericValue
        {
            get => _numericValue;
            set => Set(ref _numericValue, value);
        }

        private double[] _volume;

        public double[] Volume
        {
            get => _volume;
            set => Set(ref _volume, value);
        }

        private double _intervalBetweenAttempts;

        public double IntervalBetweenAttempts
        {
            get => _intervalBetweenAttempts;
            set => Set(ref _intervalBetweenAttempts, value);
        }

        #endregion

        public MaxTriesNumberViewModel(EaType dataEaType, int numberOfTries, int intervalBetweenAttempts)
        {
            // Volume holds three preset values chosen by EA type: {5, 25, 250} for the MetaTrader receiver and {50,
            // 100, 400} for every other type.
            Volume = dataEaType == EaType.MtReceiver ? new double[] { 5, 25, 250 } : new double[] { 50, 100, 400 };
            // The int is widened to double exactly, so an unedited value comes back unchanged when
            // Save casts it to int.
            NumericValue = numberOfTries;
            IntervalBetweenAttempts = intervalBetweenAttempts;
        }
    }
}
