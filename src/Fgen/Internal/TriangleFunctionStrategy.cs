/*
 * Describes the triangle waveform for the function generator: its display name and icon, amplitude
 * and offset as tier-one settings, phase in tier two, and those three values for export. The
 * preview is produced by a native triangle routine writing into a buffer, with the offset added
 * afterward.
 */
#nullable disable
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.AALCSharpWrapper;
using Strings = NationalInstruments.InstrumentFramework.Fgen.Resources.Strings;
using Images = NationalInstruments.InstrumentFramework.Fgen.Resources.Images;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
	internal sealed class TriangleFunctionStrategy : IFunctionStrategy
	{
		public string LocalizedName
		{
			get { return Strings.Triangle; }
		}

		public BitmapImage Icon => Images.trianglewave_16x16;

		public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration)
		{
			// A single row of amplitude and offset makes up the triangle's tier-one layout.
			return new List<List<IDoubleAttribute>>
			{
				new List<IDoubleAttribute> { waveformConfiguration.Amplitude, waveformConfiguration.Offset }
			};
		}

		public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration)
		{
			return new List<IDoubleAttribute> { waveformConfiguration.Phase };
		}

		public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel)
		{
			return new List<IAttributeDisplayInformation>
			{
				AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Amplitude.FormattedValueWithUnits, Strings.Amplitude, channel),
				AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Offset.FormattedValueWithUnits, Strings.Offset, channel),
				AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Phase.FormattedValueWithUnits, Strings.Phase, channel)
			};
		}

		public double[] GenerateWaveformPreview(int numberOfPoints, StandardWaveformConfiguration waveformConfiguration)
		{
			var outputBuffer = new double[numberOfPoints];
			// The points are spread over an interval of 1 with both ends included: 101 points give
			// an increment of 0.01.
			var increment = 1.0 / (numberOfPoints - 1);

			// Use a copy for the preview
			var phase = waveformConfiguration.Phase.CurrentValue;
			// Amplitude is stored peak-to-peak and converted to peak before the call. Phase is
			// passed by ref, so only the local copy can change and the Phase attribute keeps its
			// value.
			SfpAalDll.TriangleWave(numberOfPoints, StandardWaveformConfiguration.ConvertPeakToPeakAmplitudeToPeakAmplitude(waveformConfiguration.Amplitude.CurrentValue), increment, ref phase, outputBuffer);

			// The offset is applied to the finished buffer, shifting every sample by the same
			// amount.
			WaveformPreviewHelper.AddOffset(outputBuffer, waveformConfiguration.Offset.CurrentValue);

			return outputBuffer;
		}
	}
}
