/*
 * Supplies the user-defined waveform function: its display name, icon, editable attributes, export
 * entries and preview. Tier one exposes amplitude and offset as a single group, and tier two
 * exposes the output buffer size. The preview scales samples loaded from a file instead of
 * computing a shape.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class UserDefinedFunctionStrategy : IFunctionStrategy
    {
        public string LocalizedName => Strings.UserDefined;

        public BitmapImage Icon => Images.userdefined_16x16;

        /// <summary>
        /// The outer sequence holds one group, so amplitude and offset are laid out together.
        /// </summary>
        public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new[]
            {
                new IDoubleAttribute[]
                {
                    waveformConfiguration.Amplitude,
                    waveformConfiguration.Offset
                }
            };
        }

        public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new IIntegerAttribute[]{
                waveformConfiguration.OutputBufferSize,
            };
        }

        /// <summary>
        /// Export covers the same three attributes as the two tiers, each tagged with the channel
        /// name.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(
            StandardWaveformConfiguration waveformConfiguration,
            string channel)
        {
            return new IAttributeDisplayInformation[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    waveformConfiguration.Amplitude.FormattedValueWithUnits,
                    Strings.Amplitude,
                    channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    waveformConfiguration.Offset.FormattedValueWithUnits,
                    Strings.Offset,
                    channel),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    waveformConfiguration.OutputBufferSize.FormattedValueWithUnits,
                    Strings.OutputBufferSize,
                    channel)};
        }

        /// <summary>
        /// numberOfPoints is not used. The preview has as many points as the loaded sample array,
        /// and an empty array gives an empty preview.
        /// </summary>
        public double[] GenerateWaveformPreview(int numberOfPoints,
            StandardWaveformConfiguration waveformConfiguration)
        {
            // The samples are read through a duplicate of the attribute, then scaled in place.
            double[] result = waveformConfiguration.SamplesFromFileAttribute
                .Duplicate()
                .CurrentValue;
            
            for (int i = 0; i < result.Length; i++)
            {
                // Each sample s becomes s × peak + offset, where peak is Amplitude converted from
                // its peak-to-peak form. For example, s = 0.5 with a converted peak of 1 and an
                // offset of 0.2 gives 0.7.
                result[i] = result[i] *
                    StandardWaveformConfiguration
                        .ConvertPeakToPeakAmplitudeToPeakAmplitude(waveformConfiguration.Amplitude.CurrentValue)
                    + waveformConfiguration.Offset.CurrentValue;
            }

            return result;
        }
    }
}
