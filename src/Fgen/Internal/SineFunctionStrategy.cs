/*
 * Supplies the sine function's settings and preview. Amplitude and offset form one tier-one group,
 * phase is the tier-two setting, and the three are exported for TestStand with the given channel.
 * The preview calls the native analysis library's sine generator and then adds offset. No state is
 * kept between calls.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.AALCSharpWrapper;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class SineFunctionStrategy : IFunctionStrategy
    {
        #region IFunctionStrategy

        public string LocalizedName
        {
            get { return Strings.Sine; }
        }

        public BitmapImage Icon
        {
            get { return Images.sinewave_16x16; }
        }

        public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            // A single group, so amplitude and offset appear together in tier one.
            return new List<IEnumerable<IDoubleAttribute>>()
            {
                new List<IDoubleAttribute>()
                {
                    waveformConfiguration.Amplitude,
                    waveformConfiguration.Offset,
                }
            };
        }

        public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new List<IDoubleAttribute>
            {
                waveformConfiguration.Phase
            };
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(
            StandardWaveformConfiguration waveformConfiguration, string channel)
        {
            // Export order is amplitude, offset, phase, each formatted with units.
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
            var data = new double[numberOfPoints];
            // The step divides one unit across numberOfPoints - 1 intervals, so the first and last
            // samples span exactly one unit. For example, 101 points give a step of 0.01 and 100
            // intervals. With one point, the double division yields positive infinity instead of
            // throwing.
            var stepSize = 1.0 / (numberOfPoints - 1);
            // This is a local copy, because SineWave takes phase by ref; any change it makes stays
            // in this local and never reaches the attribute.
            var phase = waveformConfiguration.Phase.CurrentValue;
            // Peak-to-peak amplitude is converted to peak before the call, which writes its
            // samples into data.
            SfpAalDll.SineWave(numberOfPoints, StandardWaveformConfiguration.ConvertPeakToPeakAmplitudeToPeakAmplitude(waveformConfiguration.Amplitude.CurrentValue), stepSize, ref phase,
                data);
            // Offset is applied last, on top of the generated sine.
            WaveformPreviewHelper.AddOffset(data, waveformConfiguration.Offset.CurrentValue);

            return data;

        }

        #endregion
    }
}
