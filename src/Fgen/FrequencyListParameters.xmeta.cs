/*
 * Pairs frequency values with duration values for a frequency-list output.
 */
namespace NationalInstruments.InstrumentFramework.Fgen
{
	public class FrequencyListParameters
	{
		public double[] FrequencyValues
		{
			get;
			set;
		}

		public double[] DurationValues
		{
			get;
			set;
		}
	}
}
