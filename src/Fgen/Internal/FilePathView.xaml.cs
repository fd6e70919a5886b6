using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Interaction logic for FilePathView.xaml.
    /// </summary>
    internal partial class FilePathView
    {
        public FilePathView(FilePathViewModel viewModel, bool forTierTwo)
        {
            InitializeComponent();
            IsHostedInTierTwo = forTierTwo;

            DataContext = viewModel;

            if (forTierTwo)
            {
                // The unboxing cast throws unless the resource holds a double.
                Height = (double) InstrumentPanelsResources.Instance["TierTwoRowMaxHeight"];
            }
        }

        /// <summary>
        /// Gets a value that specifies whether the view will be displayed in tier two.
        /// </summary>
        public bool IsHostedInTierTwo { get; }
    }
}
