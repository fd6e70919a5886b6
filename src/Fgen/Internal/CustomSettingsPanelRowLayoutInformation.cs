/*
 * Supplies three shared layout descriptions for FGen settings panel rows: the channel header row,
 * the idle channel header row, and the output and generation status row. The styles come from the
 * FGen and instrument panel resource dictionaries and are read once, in static initializers, when
 * the class is first used. Each layout object is built on the first read of its property and
 * cached in a static field, so every panel gets the same instance.
 */
using System.Collections.Generic;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal static class CustomSettingsPanelRowLayoutInformation
    {
        /// <summary>
        /// These lookups run during static initialization, so the resource dictionaries must be
        /// available before any property of this class is read.
        /// </summary>
        private static readonly Style _channelHeaderItemsControl = (Style) FGenResources.Instance["ChannelHeaderItemsControl"];
        private static readonly Style _idleChannelItemsControl = (Style) FGenResources.Instance["IdleChannelItemsControl"];
        private static readonly Style _outputAndGenerationStatusItemsControl = (Style) FGenResources.Instance["OutputAndGenerationStatusItemsControl"];
        private static readonly Style _leftmostCellStyle = (Style) InstrumentPanelsResources.Instance["LeftmostCellStyle"];
        private static readonly Style _zeroMarginCellStyle = (Style) InstrumentPanelsResources.Instance["ZeroMarginCellStyle"];
        private static readonly Style _rightmostCellStyle = (Style) InstrumentPanelsResources.Instance["RightmostCellStyle"];
        private static SettingsPanelRowLayoutInformation _channelHeaderRowLayoutInformation;
        private static SettingsPanelRowLayoutInformation _idleChannelHeaderRowLayoutInformation;
        private static SettingsPanelRowLayoutInformation _outputAndGenerationStatusRowLayoutInformation;

        public static SettingsPanelRowLayoutInformation ChannelHeaderRowLayoutInformation
        {
            get
            {
                // A layout object is created only while its field is null; every later read
                // returns the cached one.
                if (_channelHeaderRowLayoutInformation == null)
                    _channelHeaderRowLayoutInformation = new SettingsPanelRowLayoutInformation(_channelHeaderItemsControl);

                return _channelHeaderRowLayoutInformation;
            }
        }

        public static SettingsPanelRowLayoutInformation IdleChannelHeaderRowLayoutInformation
        {
            get
            {
                if (_idleChannelHeaderRowLayoutInformation == null)
                    _idleChannelHeaderRowLayoutInformation = new SettingsPanelRowLayoutInformation(_idleChannelItemsControl);

                return _idleChannelHeaderRowLayoutInformation;
            }
        }

        public static SettingsPanelRowLayoutInformation OutputAndGenerationStatusRowLayoutInformation
        {
            get
            {
                // Only this row also gets per-cell styles, passed in leftmost, zero-margin,
                // rightmost order.
                if (_outputAndGenerationStatusRowLayoutInformation == null)
                    _outputAndGenerationStatusRowLayoutInformation = new SettingsPanelRowLayoutInformation(_outputAndGenerationStatusItemsControl, new List<Style>
                                                                                                                                                  {
                                                                                                                                                      _leftmostCellStyle,
                                                                                                                                                      _zeroMarginCellStyle,
                                                                                                                                                      _rightmostCellStyle
                                                                                                                                                  });

                return _outputAndGenerationStatusRowLayoutInformation;
            }
        }
    }
}
