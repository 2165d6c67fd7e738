/*
 * An exception type that carries only a message string.
 */
using System;

namespace BSScaleLib
{
	public class ScaleException : Exception
	{
		public ScaleException(string message):base(message)
		{}
		
	}
}
