using System;

namespace Common
{
	/// <summary>
	/// Ошибка совместимости версий экземпляра библиотеки с сервером.
	/// </summary>
	public class IncompatibleVersionException : Exception
	{
		/// <summary>
		/// Carries no message or inner exception; the type itself signals the mismatch.
		/// </summary>
		public IncompatibleVersionException()
		{
		}
	}
}
