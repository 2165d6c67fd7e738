/*
 * Records a function's expected argument count as metadata; Enumerate copies it, and functions
 * check actual counts themselves.
 */
using System;
namespace Common.Formula
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public class FunctionParametersCountAttribute : Attribute
	{
		private readonly int m_count;
		
		public FunctionParametersCountAttribute(int count)
		{
			m_count = count;
		}
		
		public int Count { get { return m_count; } }
	}
}
