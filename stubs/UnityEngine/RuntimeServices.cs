// Stand-in for the Boo runtime's RuntimeServices (Boo.Lang.Runtime): the dynamic operations the converted scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		// The scripts test booleans, some of them still null (false).
		public static bool ToBool(object value)
		{
			return value is bool b && b;
		}

		// Same reference (or both null), numbers by value whatever their types, strings by value,
		// then the operand types' own == operator, then Equals.
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if (lhs != null && rhs != null)
			{
				if (IsNumeric(lhs.GetType()) && IsNumeric(rhs.GetType())) return (bool)Numeric("op_Equality", lhs, rhs);
				if (lhs is string || rhs is string) return lhs.Equals(rhs);
			}
			object result = UserOperator("op_Equality", lhs, rhs);
			if (result != NoResult) return (bool)result;
			return lhs != null && lhs.Equals(rhs);
		}

		public static bool NotEqual(object lhs, object rhs)
		{
			return !EqualityOperator(lhs, rhs);
		}

		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}

		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + rhs;
		}

		// Numbers widen like the dialect (int with int stays int, long next, any float gives float,
		// any double gives double); op_Addition joins text when one side is a string; anything else
		// goes to the operator that one of the operand types defines (vectors).
		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			if (lhs != null && rhs != null && IsNumeric(lhs.GetType()) && IsNumeric(rhs.GetType()))
				return Numeric(operatorName, lhs, rhs);
			if (operatorName == "op_Addition" && (lhs is string || rhs is string))
				return string.Concat(lhs, rhs);
			object result = UserOperator(operatorName, lhs, rhs);
			if (result != NoResult) return result;
			throw new InvalidOperationException(operatorName + " is not defined for " + TypeName(lhs) + " and " + TypeName(rhs));
		}

		// Calls the method that Method finds.
		public static object Invoke(object target, string name, object[] args)
		{
			MethodBase method = Method(target, name, args);
			if (method == null) throw new MissingMethodException(TypeName(target), name);
			return Call(method, target, args);
		}

		// Sets a field of any visibility (a static one through an instance too). On a boxed struct
		// the box itself changes.
		public static object SetProperty(object target, string name, object value)
		{
			FieldInfo f = Field(target, name);
			f.SetValue(target, Coerce(value, f.FieldType));
			return value;
		}

		// The element of an array at the indices (the scripts pass an array and no member name).
		public static object GetSlice(object target, string name, object[] args)
		{
			int[] indices = new int[args.Length];
			for (int i = 0; i < args.Length; i++) indices[i] = UnboxInt32(args[i]);
			return ((System.Array)target).GetValue(indices);
		}

		// Converts numbers between numeric types (floating to integral truncates); a value that
		// already fits is returned as it is.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (!IsNumeric(value.GetType()) || !IsNumeric(toType))
				throw new InvalidCastException("Cannot convert " + TypeName(value) + " to " + toType.FullName);
			if (toType.IsEnum) return Enum.ToObject(toType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (IsFloating(value.GetType()) && !IsFloating(toType))
				value = Math.Truncate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
		}

		public static int UnboxInt32(object value)
		{
			return (int)Coerce(value, typeof(int));
		}

		// ---- helpers, some shared with UnityRuntimeServices and Network ----

		static readonly object NoResult = new object();

		// A field of any visibility (the scripts read fields only).
		internal static object GetProperty(object target, string name)
		{
			return Field(target, name).GetValue(target);
		}

		static FieldInfo Field(object target, string name)
		{
			if (target == null) throw new NullReferenceException("Member '" + name + "' of null");
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null) return f;
			}
			throw new MissingMemberException(TypeName(target), name);
		}

		// The method of that name (static ones when target is a Type, otherwise the target's methods
		// of any visibility) whose parameters best fit the arguments, or null.
		internal static MethodBase Method(object target, string name, object[] args)
		{
			List<MethodBase> candidates = new List<MethodBase>();
			for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && (m.IsStatic || !(target is Type))) candidates.Add(m);
			return Select(candidates, args);
		}

		static string TypeName(object value)
		{
			return value == null ? "null" : (value as Type ?? value.GetType()).FullName;
		}

		static bool IsNumeric(Type t)
		{
			TypeCode code = Type.GetTypeCode(t);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		static bool IsFloating(Type t)
		{
			TypeCode code = Type.GetTypeCode(t);
			return code == TypeCode.Single || code == TypeCode.Double || code == TypeCode.Decimal;
		}

		static object Numeric(string op, object lhs, object rhs)
		{
			TypeCode a = Type.GetTypeCode(lhs.GetType()), b = Type.GetTypeCode(rhs.GetType());
			TypeCode result = a >= TypeCode.Double || b >= TypeCode.Double ? TypeCode.Double
				: a == TypeCode.Single || b == TypeCode.Single ? TypeCode.Single
				: a >= TypeCode.UInt32 || b >= TypeCode.UInt32 ? TypeCode.Int64 : TypeCode.Int32;
			if (result == TypeCode.Double || result == TypeCode.Single)
			{
				// float results are computed in double and rounded once, which gives the float result
				double x = Convert.ToDouble(lhs, CultureInfo.InvariantCulture), y = Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
				object r;
				switch (op)
				{
					case "op_Addition": r = x + y; break;
					case "op_Subtraction": r = x - y; break;
					case "op_Multiply": r = x * y; break;
					default: return Compare(op, x.CompareTo(y), double.IsNaN(x) || double.IsNaN(y));
				}
				return result == TypeCode.Single ? (object)(float)(double)r : r;
			}
			long i = Convert.ToInt64(lhs, CultureInfo.InvariantCulture), j = Convert.ToInt64(rhs, CultureInfo.InvariantCulture);
			long v;
			switch (op)
			{
				case "op_Addition": v = i + j; break;
				case "op_Subtraction": v = i - j; break;
				case "op_Multiply": v = i * j; break;
				default: return Compare(op, i.CompareTo(j), false);
			}
			return result == TypeCode.Int64 ? (object)v : (object)checked((int)v);
		}

		static object Compare(string op, int order, bool nan)
		{
			switch (op)
			{
				case "op_Equality": return !nan && order == 0;
				case "op_LessThan": return !nan && order < 0;
				case "op_GreaterThan": return !nan && order > 0;
			}
			throw new InvalidOperationException(op + " is not defined for numbers");
		}

		// The operator named op declared by the left or the right operand's type, or NoResult.
		static object UserOperator(string op, object lhs, object rhs)
		{
			object[] args = { lhs, rhs };
			foreach (object side in args)
			{
				if (side == null) continue;
				MethodBase method = Method(side.GetType(), op, args);
				if (method != null) return Call(method, null, args);
			}
			return NoResult;
		}

		// Best overload for the arguments: an exact type scores 3, a base type 2, a number that
		// converts or a null 1; a parameter that cannot take its argument rules the method out.
		static MethodBase Select(List<MethodBase> candidates, object[] args)
		{
			MethodBase best = null;
			int bestScore = -1;
			foreach (MethodBase m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				int score = 0;
				for (int i = 0; i < ps.Length && score >= 0; i++)
				{
					Type p = ps[i].ParameterType;
					object a = args[i];
					if (a == null) score += p.IsValueType ? -1000 : 1;
					else if (a.GetType() == p) score += 3;
					else if (p.IsInstanceOfType(a)) score += 2;
					else if (IsNumeric(a.GetType()) && IsNumeric(p)) score += 1;
					else score = -1;
				}
				if (score > bestScore) { best = m; bestScore = score; }
			}
			return best;
		}

		// Calls the method (target is ignored for a static one) with the arguments coerced to its parameters.
		internal static object Call(MethodBase method, object target, object[] args)
		{
			ParameterInfo[] ps = method.GetParameters();
			object[] coerced = new object[args.Length];
			for (int i = 0; i < args.Length; i++) coerced[i] = Coerce(args[i], ps[i].ParameterType);
			return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, coerced, null);
		}
	}
}
