using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// Interaction logic for RunButtonView.xaml
    /// </summary>
    internal partial class RunButtonView : UserControl
    {
        /// <summary> Initializes a new instance of the RunButtonView class. </summary>
        /// <param name="viewModel">View-model instance to use as the data-context.</param>
        public RunButtonView(RunButtonViewModel viewModel)
        {
            InitializeComponent();
            // This is assigned after InitializeComponent, so the bindings built from the XAML
            // resolve against the supplied view-model.
            DataContext = viewModel;
        }
    }
}
