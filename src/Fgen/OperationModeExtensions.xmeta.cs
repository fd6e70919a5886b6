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
			OperationMode operationMode = currentOperationMode;
			if (operationMode != OperationMode.Sequence)
			{
				return operationMode == OperationMode.Script;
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
