/*
 * Holds output settings (load and output impedance, analog and digital filter switches, terminal
 * configuration and arb engine mode) as plain settable properties with no validation.
 */
namespace NationalInstruments.InstrumentFramework.Fgen.Internal
{
    internal sealed class OutputParameters
    {
        public double LoadImpedance { get; set; }

        public double OutputImpedance { get; set; }

        public bool AnalogFilterEnabled { get; set; }

        public bool DigitalFilterEnabled { get; set; }

        public TerminalConfiguration TerminalConfiguration { get; set; }

        public ArbEngineMode ArbEngineMode { get; set; }
    }
}
