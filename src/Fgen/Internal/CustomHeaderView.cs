/*
 * Header control whose markup bindings resolve against the given header view model, set as
 * DataContext after InitializeComponent.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal partial class CustomHeaderView : UserControl
	{
		public CustomHeaderView(BaseInstrumentHeaderViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
