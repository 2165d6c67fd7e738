/*
 * Attaches example formula text to a method; it may repeat, and Enumerate gathers every instance
 * into the FunctionInfo.Examples array.
 */
using System;

namespace Common.Formula
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	public sealed class FunctionExampleAttribute : Attribute
	{
		private readonly string m_example;
		
		public FunctionExampleAttribute(string example)
		{
			m_example = example;
		}
		
		public string Example { get { return m_example; } }
	}
}
