/*
 * Supplies the noise function's settings and preview. It groups the amplitude, offset and phase
 * attributes of a shared StandardWaveformConfiguration for the settings tiers and TestStand
 * export, and fills a preview buffer through the native analysis library. The class holds no state
 * of its own, and every member reads the configuration it is passed, so results follow that
 * object's current values.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.AALCSharpWrapper;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class NoiseFunctionStrategy : IFunctionStrategy
    {
        #region IFunctionStrategy

        public string LocalizedName
        {
            get { return Strings.Noise; }
        }

        public BitmapImage Icon
        {
            get { return Images.noise_16x16; }
        }

        public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(
            StandardWaveformConfiguration waveformConfiguration)
        {
            // One outer entry holds one inner group, so Amplitude and Offset are presented
            // together as a single tier-one set.
            return new List<IEnumerable<IDoubleAttribute>>()
            {
                new List<IDoubleAttribute>()
                {
                    waveformConfiguration.Amplitude,
                    waveformConfiguration.Offset,
                }
            };
        }

        public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(
            StandardWaveformConfiguration waveformConfiguration)
        {
            // Phase is the only tier-two setting for noise.
            return new List<IDoubleAttribute>
            {
                waveformConfiguration.Phase
            };
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(
            StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            // The order here is the export order: amplitude, offset, phase, each as formatted text
            // with units and tagged with the given channel.
            var tierOneAttributes = new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Amplitude.FormattedValueWithUnits, Strings.Amplitude, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Offset.FormattedValueWithUnits, Strings.Offset, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Phase.FormattedValueWithUnits, Strings.Phase, channel)
            };

            return tierOneAttributes;

        }

        public double[] GenerateWaveformPreview(int numberOfPoints, StandardWaveformConfiguration waveformConfiguration)
        {
            var numberOfCycles = 1;
            var data = new double[numberOfPoints];
            // The amplitude attribute holds a peak-to-peak value and is converted to peak before
            // it reaches the generator.
            var amplitude =
                StandardWaveformConfiguration.ConvertPeakToPeakAmplitudeToPeakAmplitude(waveformConfiguration.Amplitude
                    .CurrentValue);
            // Writes numberOfPoints samples into data in place, with the cycle count fixed at one.
            SfpAalDll.WhiteNoise(numberOfPoints, amplitude, numberOfCycles, data);
            // Offset is applied last, on top of the generated samples.
            WaveformPreviewHelper.AddOffset(data, waveformConfiguration.Offset.CurrentValue);

            return data;

        }

        #endregion
    }
}
