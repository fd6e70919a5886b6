/*
 * Code-behind for the visualization view. It keeps the owning instrument view model and binds the
 * XAML to the visualization view model once InitializeComponent has run.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal partial class VisualizationView : UserControl, IInstrumentView
    {
        public VisualizationView(IInstrumentViewModel instrumentViewModel, VisualizationViewModel visualizationViewModel)
        {
            InstrumentViewModel = instrumentViewModel;

            InitializeComponent();
            DataContext = visualizationViewModel;
        }

        public IInstrumentViewModel InstrumentViewModel { get; private set; }
    }
}
