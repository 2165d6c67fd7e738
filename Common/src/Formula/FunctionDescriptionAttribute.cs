/*
 * Attaches one description string to a method; Functions.Enumerate copies it into
 * FunctionInfo.Description for each named formula function.
 */
using System;
namespace Common.Formula
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public sealed class FunctionDescriptionAttribute : Attribute
	{
		private readonly string m_description;
		
		public FunctionDescriptionAttribute(string description)
		{
			m_description = description;
		}
		
		public string Description { get { return m_description; } }
	}
}
