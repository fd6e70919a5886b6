/*
 * Supplies the DC voltage function. Offset is its only editable and exported attribute, it has
 * nothing at tier two, and its preview is a ramp whose start and end are both the offset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using NationalInstruments.InstrumentFramework.AALCSharpWrapper;
using NationalInstruments.InstrumentFramework.Fgen.Resources;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class VoltageFunctionStrategy : IFunctionStrategy
    {
        public string LocalizedName => Strings.DCVoltage;

        public BitmapImage Icon => Images.dcvoltage_16x16;

        public IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return new[]
            {
                new IDoubleAttribute[]
                {
                    waveformConfiguration.Offset
                }
            };
        }

        public IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration)
        {
            return Enumerable.Empty<IAttribute>();
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(
            StandardWaveformConfiguration waveformConfiguration,
            string channel)
        {
            return new IAttributeDisplayInformation[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    waveformConfiguration.Offset.FormattedValueWithUnits,
                    Strings.Offset,
                    channel)
            };
        }

        /// <summary>
        /// A negative numberOfPoints makes the array allocation throw OverflowException, and zero
        /// gives an empty array.
        /// </summary>
        public double[] GenerateWaveformPreview(int numberOfPoints,
            StandardWaveformConfiguration waveformConfiguration)
        {
            var result = new double[numberOfPoints];
            // Ramp receives the offset as both its start and its end. For example, 100 points with
            // an offset of 1.5 runs from 1.5 to 1.5.
            SfpAalDll.Ramp(numberOfPoints, waveformConfiguration.Offset.CurrentValue, waveformConfiguration.Offset.CurrentValue, result);
            return result;
        }
    }
}
