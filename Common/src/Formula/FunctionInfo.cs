/*
 * Holds one formula function's reflected method and attribute metadata, filled by
 * Functions.Enumerate.
 */
using System.Reflection;

namespace Common.Formula
{
	public class FunctionInfo
	{
		public MethodInfo Method;
		public string Name;
		public string Description;
		public string[] Examples;
		public int ParametersCount;
	}
}
