using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    /// <summary>
    /// What differs between the standard waveform functions: name, icon, attributes and preview.
    /// </summary>
    internal interface IFunctionStrategy
    {
        /// <summary>
        /// Gets the localized name of the function.
        /// </summary>
        string LocalizedName { get; }

        /// <summary>
        /// Gets the icon of the function.
        /// </summary>
        BitmapImage Icon { get; }

        /// <summary>
        /// Gets the function's attributes shown in the settings panel, one group a row.
        /// </summary>
        IEnumerable<IEnumerable<IAttribute>> CollectConfigurableTierOneAttributes(StandardWaveformConfiguration waveformConfiguration);

        /// <summary>
        /// Gets the function's further attributes shown in the tier two window.
        /// </summary>
        IEnumerable<IAttribute> CollectConfigurableTierTwoAttributes(StandardWaveformConfiguration waveformConfiguration);

        /// <summary>
        /// Gets the function's attributes exported to TestStand.
        /// </summary>
        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(StandardWaveformConfiguration waveformConfiguration, string channel);

        /// <summary>
        /// Computes one cycle of the function for the waveform preview.
        /// </summary>
        double[] GenerateWaveformPreview(int numberOfPoints, StandardWaveformConfiguration waveformConfiguration);
    }
}
