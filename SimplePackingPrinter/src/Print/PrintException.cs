/*
 * An exception that carries a printer State value, set by either constructor and exposed as
 * PrintState.
 */
using System;
using Intermec.Printer;

namespace SimplePackingPrinter.Print
{
	[Serializable]
	public class PrintException : Exception
	{
		public readonly State PrintState;

		public PrintException(State printState)
		{
			PrintState = printState;
		}
		
		public PrintException(State printState, string message)
			: base(message)
		{
			PrintState = printState;
		}
	}
}
