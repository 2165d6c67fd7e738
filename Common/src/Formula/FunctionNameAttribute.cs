/*
 * Marks a method as a formula function; Enumerate skips unmarked methods, and EvaluateFunction
 * matches formula names against this exactly.
 */
using System;

namespace Common.Formula
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public sealed class FunctionNameAttribute : Attribute
	{
		private readonly string m_name;
		
		public FunctionNameAttribute(string name)
		{
			m_name = name;
		}
		
		public string Name { get { return m_name; } }
	}
}
