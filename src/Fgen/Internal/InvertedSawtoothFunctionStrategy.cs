/*
 * Describes the inverted sawtooth function for the settings panels, for TestStand export and for
 * the preview. Amplitude and Offset form the single tier-one group, and Phase is the only tier-two
 * setting. All three are exported as formatted values with units against the given channel. The
 * preview converts the stored peak-to-peak amplitude to peak amplitude and generates a sawtooth
 * from it and the phase. It then shifts every sample by the offset.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.Fgen.Resources;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{    
    internal sealed class InvertedSawtoothFunctionStrategy : IFunctionStrategy
    {
        #region core stuff
        public string LocalizedName => Strings.InvertedSawtooth;

        public BitmapImage Icon => Images.invertedsawtooth_16x16;

        /// <summary>
        /// One inner array means amplitude and offset are shown together as a single group.
        /// </summary>
        public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new[]
            {
                new[]
                {
                    waveformConfiguration.Amplitude,
                    waveformConfiguration.Offset
                },
            };
        }

        public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new[]
            {
                waveformConfiguration.Phase
            };
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            return new[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Amplitude.FormattedValueWithUnits, Strings.Amplitude, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Offset.FormattedValueWithUnits, Strings.Offset, channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(waveformConfiguration.Phase.FormattedValueWithUnits, Strings.Phase, channel)
            };
        }
        #endregion

        public double[] GenerateWaveformPreview(int numberOfPoints, StandardWaveformConfiguration waveformConfiguration)
        {
            // The point count sizes the buffer directly: zero yields an empty preview, and a
            // negative count throws OverflowException.
            var buffer = new double[numberOfPoints];
            var phase = waveformConfiguration.Phase.CurrentValue;
            // Amplitude is stored as peak-to-peak, so it is converted before being handed to the
            // sawtooth generator.
            WaveformPreviewHelper.GenerateSawtoothWaveform(buffer, StandardWaveformConfiguration.ConvertPeakToPeakAmplitudeToPeakAmplitude(waveformConfiguration.Amplitude.CurrentValue), phase, true);
            // The offset is added after the shape is generated, shifting the whole buffer
            // uniformly.
            WaveformPreviewHelper.AddOffset(buffer, waveformConfiguration.Offset.CurrentValue);

            return buffer;
        }
    }
}
