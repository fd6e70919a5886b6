/*
 * Classifies operation modes. Sequence and Script are unsupported, and the monitor-only set adds
 * Arbitrary to those. Script therefore gives true for both checks, while Idle gives false for
 * both.
 */
namespace NationalInstruments.InstrumentFramework.Fgen
{
	public static class OperationModeExtensions
	{
		public static bool IsIdle(this OperationMode currentOperationMode)
		{
			return currentOperationMode == OperationMode.Idle;
		}

		public static bool IsUnsupportedOperationMode(this OperationMode currentOperationMode)
		{
			if (currentOperationMode != OperationMode.Sequence)
			{
				return currentOperationMode == OperationMode.Script;
			}
			return true;
		}

		public static bool IsMonitorOnlyOperationMode(this OperationMode currentOperationMode)
		{
			if (currentOperationMode != OperationMode.Arbitrary)
			{
				return currentOperationMode.IsUnsupportedOperationMode();
			}
			return true;
		}
	}
}
