/*
 * WPF resource dictionary whose constructor loads its markup, while Instance offers one shared
 * copy created on first use.
 */
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Fgen
{
	public partial class FGenResources : ResourceDictionary
	{
		public FGenResources()
		{
			InitializeComponent();
		}

		public static FGenResources Instance
		{
			get;
		} = new FGenResources();
	}
}
