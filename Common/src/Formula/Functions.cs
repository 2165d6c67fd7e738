/*
 * Supplies custom functions for NCalc formulas. Public static methods marked with
 * FunctionNameAttribute are discovered by reflection in Enumerate, cached in AllFunctions and
 * invoked by name through EvaluateFunction. Each function evaluates its own arguments via
 * FunctionArgs.EvaluateParameters, checks their count and types with throw helpers that raise
 * ArgumentException, and writes the value to args.Result. WEIGHT, VARIABLE, COUNTER, FIELD,
 * CRPTGET and DVAR read external data through resolvers kept in static fields, so the matching
 * setter must run before a formula uses them. The other attributes only feed the descriptive
 * fields of FunctionInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NCalc;

namespace Common.Formula
{
	/// <summary>
	/// Описание функций NCalc для разбора формул.
	/// При создании новой функции, необходимо описание функции оборачивать в атрибуты:
	/// <see cref="FunctionNameAttribute"/>
	/// </summary>
	public static class Functions
	{
		/// <summary>
		/// Resolvers are process-wide static state shared by every formula; each must be set
		/// through its setter before the functions that use it run, and a later setter call
		/// replaces it for all subsequent evaluations.
		/// </summary>
		private static IVariableResolver mS_variableResolver;
		private static IWeightResolver mS_weightResolver;
		private static IFieldResolver mS_fieldResolver;
		private static ICRPTResolver mS_crptResolver;

		/// <summary>
		/// Установить резолвер переменных
		/// </summary>
		/// <param name="variableResolver">Резолвер переменных</param>
		public static void SetVariableResolver(IVariableResolver variableResolver)
		{
			mS_variableResolver = variableResolver;
		}

		/// <summary>
		/// Установить резолвер весов весоизмерительного прибора
		/// </summary>
		/// <param name="weightResolver">Резолвер весов</param>
		public static void SetWeightResolver(IWeightResolver weightResolver)
		{
			mS_weightResolver = weightResolver;
		}

		/// <summary>
		/// Установить резолвер табличных данных
		/// </summary>
		/// <param name="fieldResolver">Резолвер базы данных</param>
		public static void SetFieldResolver(IFieldResolver fieldResolver)
		{
			mS_fieldResolver = fieldResolver;
		}

		/// <summary>
		/// Установить резолвер кодов маркировки и динамических переменных
		/// </summary>
		public static void SetCRPTResolver(ICRPTResolver crptResolver)
		{
			mS_crptResolver = crptResolver;
		}

		private static List<FunctionInfo> mS_functions;

		/// <summary>
		/// Получить список всех описанных функций
		/// </summary>
		public static List<FunctionInfo> AllFunctions
		{
			// Built on first read by running Enumerate to the end and cached for the process
			// lifetime; the list holds only reflected metadata, so swapping resolvers later does
			// not require rebuilding it.
			get { return mS_functions ?? (mS_functions = Enumerate().ToList()); }
		}

		public static void EvaluateFunction(string name, FunctionArgs args)
		{
			// The match is exact and case-sensitive against FunctionNameAttribute.Name, and the
			// first entry wins if two methods share a name; an unknown name returns without
			// touching args, so Result stays unset.
			var info = AllFunctions.FirstOrDefault(f => f.Name == name);
			if (info == null)
				return;
			try
			{
				// The methods are static, so the target is null, and the FunctionArgs is passed as
				// the single argument each function expects.
				info.Method.Invoke(null, new object[] {args});
			}
			catch (TargetInvocationException e)
			{
				// Reflection wraps whatever the function throws; rethrowing the inner exception
				// lets callers catch the ArgumentException from the throw helpers directly.
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Перечислить все методы с описанными параметрами <see cref="FunctionNameAttribute"></see>
		/// </summary>
		public static IEnumerable<FunctionInfo> Enumerate()
		{
			Type functionNameAttribute = typeof (FunctionNameAttribute);
			Type functionDescriptionAttribute = typeof (FunctionDescriptionAttribute);
			Type functionExampleAttribute = typeof (FunctionExampleAttribute);
			Type functionParametersCountAttribute = typeof (FunctionParametersCountAttribute);

			// Public static setters and EvaluateFunction are returned here too; they carry no
			// FunctionNameAttribute and are dropped by the check below.
			var methods = typeof (Functions).GetMethods(BindingFlags.Static | BindingFlags.Public);
			foreach (var m in methods)
			{
				// Passing false matches Inherited = false on the attributes; for single-use
				// attributes only element 0 is read later.
				var fNameAttr = m.GetCustomAttributes(functionNameAttribute, false);
				var fDescriptionAttr = m.GetCustomAttributes(functionDescriptionAttribute, false);
				var fExampleAttrs = m.GetCustomAttributes(functionExampleAttribute, false);
				var fParametersCountAttrs = m.GetCustomAttributes(functionParametersCountAttribute, false);

				if (fNameAttr.Length == 0)
					continue;

				var functionInfo = new FunctionInfo();
				// A missing description leaves null and a missing count leaves 0, so WEIGHT, which
				// has no count attribute, reports 0 parameters; Examples becomes an empty array
				// when none are declared.
				if (fDescriptionAttr.Length > 0)
					functionInfo.Description = ((FunctionDescriptionAttribute)fDescriptionAttr[0]).Description;
				if (fParametersCountAttrs.Length > 0)
					functionInfo.ParametersCount = ((FunctionParametersCountAttribute)fParametersCountAttrs[0]).Count;
				functionInfo.Examples = fExampleAttrs.Select(attr => (FunctionExampleAttribute)attr).Select(x => x.Example).ToArray();
				functionInfo.Name = ((FunctionNameAttribute) fNameAttr[0]).Name;
				functionInfo.Method = m;
				// Lazy: each enumeration repeats the reflection, which is why AllFunctions caches
				// the materialized list.
				yield return functionInfo;
			}
		}

		/// <summary>
		/// Always throws; callers go straight on to indexing or casting parameters after calling
		/// it, so it must never return.
		/// </summary>
		private static void ThrowArgumentsCount(string functionName)
		{
			throw new ArgumentException(string.Format("Недостаточное кол-во параметров в функции {0}", functionName));
		}

		/// <summary>
		/// parameterIndex is 1-based as shown to the formula author, e.g. a bad second argument of
		/// FORMAT is reported as #2.
		/// </summary>
		private static void ThrowArgumentsType(string functionName, int parameterIndex, string expected)
		{
			throw new ArgumentException(string.Format("Неверный тип данных в функции {0} (параметр #{1}). Ожидается {2}",
							functionName, parameterIndex, expected));
		}

		#region Форматирование

		[FunctionDescription("Отформатировать выводимое значение")]
		[FunctionExample("FORMAT(NOW(),\"ddMMyy\")")]
		[FunctionParametersCount(2)]
		[FunctionName("FORMAT")]
		public static void Format(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("FORMAT");

			if (!(parameters[1] is string))
				ThrowArgumentsType("FORMAT", 2, "Строка");

			// Exact type comparison rather than is: a long, float or any other type reaches the
			// else branch and is rejected.
			Type xType = parameters[0].GetType();

			string format = (string) parameters[1];

			// ToString(format) uses the current culture, so FORMAT(3.5,"0.00") yields 3.50 with
			// that culture's decimal separator.
			if (xType == typeof (DateTime))
				args.Result = ((DateTime) parameters[0]).ToString(format);
			else if (xType == typeof (double))
				args.Result = ((double)parameters[0]).ToString(format);
			else if (xType == typeof (decimal))
				args.Result = ((decimal)parameters[0]).ToString(format);
			else if (xType == typeof (int))
				args.Result = ((int)parameters[0]).ToString(format);
			else
			{
				ThrowArgumentsType("FORMAT", 1, "Дата, Число");
			}
		}

		#endregion

		#region Даты

		[FunctionParametersCount(0)]
		[FunctionExample("NOW()")]
		[FunctionDescription("Текущая дата")]
		[FunctionName("NOW")]
		public static void Now(FunctionArgs args)
		{
			// Local machine time, not UTC.
			args.Result = DateTime.Now;
		}

		[FunctionDescription("Добавить дни к дате")]
		[FunctionExample("ADDDAY(NOW(),1)")]
		[FunctionParametersCount(2)]
		[FunctionName("ADDDAY")]
		public static void AddDay(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("ADDDAY");

			if (!(parameters[0] is DateTime))
				ThrowArgumentsType("ADDDAY", 1, "ДатаВремя");

			// The initial 0 satisfies definite assignment, since the compiler cannot see that the
			// throw helper in the else branch never returns.
			int value = 0;
			// Fractional counts are truncated toward zero: ADDDAY(d, 1.9) adds 1 day and -1.9
			// subtracts 1.
			if (parameters[1] is decimal)
				value = (int) (decimal) parameters[1];
			else if (parameters[1] is double)
				value = (int) (double) parameters[1];
			else if (parameters[1] is int)
				value = (int) parameters[1];
			else
			{
				ThrowArgumentsType("ADDDAY", 2, "Число");
			}

			args.Result = ((DateTime) parameters[0]).AddDays(value);
		}

		[FunctionName("ADDMONTH")]
		[FunctionParametersCount(2)]
		[FunctionExample("ADDMONTH(NOW(),1)")]
		[FunctionDescription("Добавить месяцы к дате")]
		public static void AddMonth(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("ADDMONTH");

			if (!(parameters[0] is DateTime))
				ThrowArgumentsType("ADDMONTH", 1, "ДатаВремя");

			int value = 0;
			// Same truncating conversion as ADDDAY.
			if (parameters[1] is decimal)
				value = (int) (decimal) parameters[1];
			else if (parameters[1] is double)
				value = (int) (double) parameters[1];
			else if (parameters[1] is int)
				value = (int) parameters[1];
			else
			{
				ThrowArgumentsType("ADDMONTH", 2, "Число");
			}

			// AddMonths clamps the day to the target month's length, so day 31 plus one month
			// lands on day 30 of a 30-day month.
			args.Result = ((DateTime) parameters[0]).AddMonths(value);
		}

		[FunctionDescription("Добавить года к дате")]
		[FunctionExample("ADDYEAR(NOW(),1)")]
		[FunctionParametersCount(2)]
		[FunctionName("ADDYEAR")]
		public static void AddYear(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("ADDYEAR");

			if (!(parameters[0] is DateTime))
				ThrowArgumentsType("ADDYEAR", 1, "ДатаВремя");

			int value = 0;
			if (parameters[1] is decimal)
				value = (int) (decimal) parameters[1];
			else if (parameters[1] is double)
				value = (int) (double) parameters[1];
			else if (parameters[1] is int)
				value = (int) parameters[1];
			else
			{
				ThrowArgumentsType("ADDYEAR", 2, "Число");
			}

			// AddYears moves a leap day to the 28th when the target year is not a leap year.
			args.Result = ((DateTime) parameters[0]).AddYears(value);
		}

		#endregion

		#region Вес

		[FunctionDescription("Получить текущий вес")]
		[FunctionExample("WEIGHT()")]
		[FunctionName("WEIGHT")]
		public static void Weight(FunctionArgs args)
		{
			// Arguments are never evaluated, so WEIGHT(1) is accepted and the extra argument
			// ignored; SetWeightResolver must have been called first.
			args.Result = mS_weightResolver.GetWeight();
		}

		#endregion

		#region Переменные и счетчики

		[FunctionName("VARIABLE")]
		[FunctionDescription("Получить значение переменной")]
		[FunctionExample("VARIABLE('ГРУППА','ИМЯ_ПЕРЕМЕННОЙ')")]
		[FunctionParametersCount(2)]
		public static void GetVariable(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("VARIABLE");

			if (!(parameters[0] is string))
				ThrowArgumentsType("VARIABLE", 1, "Строка");

			if (!(parameters[1] is string))
				ThrowArgumentsType("VARIABLE", 2, "Строка");

			// Group comes first and variable name second, matching the declared example.
			args.Result = mS_variableResolver.ResolveVariable((string)parameters[0], (string)parameters[1]);
		}

		[FunctionExample("COUNTER('ГРУППА','ИМЯ_СЧЕТЧИКА')")]
		[FunctionParametersCount(2)]
		[FunctionDescription("Получить значение счетчика")]
		[FunctionName("COUNTER")]
		public static void GetCounter(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("COUNTER");

			if (!(parameters[0] is string))
				ThrowArgumentsType("COUNTER", 1, "Строка");

			if (!(parameters[1] is string))
				ThrowArgumentsType("COUNTER", 2, "Строка");

			// Counters are read through the same variable resolver as VARIABLE, so
			// SetVariableResolver covers both functions.
			args.Result = mS_variableResolver.ResolveCounter((string)parameters[0], (string)parameters[1]);
		}

		#endregion

		#region Поля

		[FunctionDescription("Получить значение поля из базы данных")]
		[FunctionName("FIELD")]
		[FunctionParametersCount(2)]
		[FunctionExample("FIELD('ИМЯ_ПОЛЯ','ТАБЛИЦА'), где ТАБЛИЦА одно из НОМЕНКЛАТУРА, ТИПЫ_НОМЕНКЛАТУРЫ, ТАРА, ОПЕРАТОРЫ")]
		public static void GetField(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("FIELD");

			if (!(parameters[0] is string))
				ThrowArgumentsType("FIELD", 1, "Строка");

			if (!(parameters[1] is string))
				ThrowArgumentsType("FIELD", 2, "Строка");

			// Field name first, table second; the table name is passed through unchecked, so only
			// the resolver decides which of the tables named in the example are accepted.
			args.Result = mS_fieldResolver.Resolve((string)parameters[0], (string)parameters[1]);
		}

		#endregion

		#region Коды маркировки и динамические переменные

		[FunctionDescription("Получить код маркировки из загруженной таблицы кодов")]
		[FunctionName("CRPTGET")]
		[FunctionParametersCount(2)]
		[FunctionExample("CRPTGET(ИДЕНТИФИКАТОР_ТАБЛИЦЫ, НОМЕР_КОДА)")]
		public static void GetCode(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 2)
				ThrowArgumentsCount("CRPTGET");

			// Both arguments may be any of the three numeric types; the check reports the first
			// failing one with its 1-based index.
			for (int i = 0; i < 2; i++)
				if (!(parameters[i] is int || parameters[i] is decimal || parameters[i] is double))
					ThrowArgumentsType("CRPTGET", i + 1, "Число");

			// Convert.ToInt32 rounds to nearest with ties to even, unlike the truncation in
			// ADDDAY: 2.5 becomes 2, 3.5 becomes 4, 2.7 becomes 3.
			args.Result = mS_crptResolver.GetCode(Convert.ToInt32(parameters[0]), Convert.ToInt32(parameters[1]));
		}

		[FunctionDescription("Получить значение динамической переменной")]
		[FunctionName("DVAR")]
		[FunctionParametersCount(1)]
		[FunctionExample("DVAR('ИМЯ_ПЕРЕМЕННОЙ')")]
		public static void GetDynamicVariable(FunctionArgs args)
		{
			object[] parameters = args.EvaluateParameters();
			if (parameters.Length != 1)
				ThrowArgumentsCount("DVAR");

			if (!(parameters[0] is string))
				ThrowArgumentsType("DVAR", 1, "Строка");

			// Requires SetCRPTResolver; the same resolver also serves CRPTGET.
			args.Result = mS_crptResolver.ResolveDynamicVariable((string)parameters[0]);
		}

		#endregion
	}
}
