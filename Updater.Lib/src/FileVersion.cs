namespace Updater.Lib
{
    public sealed class FileVersion
    {
        #region Properties

        public int MajorPart { get; set; }

        public int MinorPart { get; set; }

        public int BuildPart { get; set; }

        public int PrivatePart { get; set; }
        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return $"{MajorPart}.{MinorPart}.{BuildPart}.{PrivatePart}";
        }
        #endregion Methods
    }
}
