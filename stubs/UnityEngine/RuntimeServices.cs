// Stand-in for the Boo runtime's RuntimeServices (Boo.Lang.Runtime): the dynamic operations the converted scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		// null and false are false, numbers are true when not zero, strings when not empty; other
		// objects use their implicit bool conversion when they have one (a destroyed engine object is false).
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool b) return b;
			if (value is string s) return s.Length != 0;
			if (IsNumeric(value.GetType())) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
			MethodInfo conversion = Conversion(value, typeof(bool), false);
			return conversion == null || (bool)conversion.Invoke(null, new object[] { value });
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

		public static string op_Addition(object lhs, string rhs)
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
			if (operatorName == "op_Equality") return EqualityOperator(lhs, rhs);
			if (operatorName == "op_Inequality") return NotEqual(lhs, rhs);
			object result = UserOperator(operatorName, lhs, rhs);
			if (result != NoResult) return result;
			throw new InvalidOperationException(operatorName + " is not defined for " + TypeName(lhs) + " and " + TypeName(rhs));
		}

		// Calls a method by name: static methods when target is a Type, otherwise the target's
		// methods of any visibility; the overload whose parameters best fit the arguments wins.
		public static object Invoke(object target, string name, object[] args)
		{
			Type type = target as Type ?? target.GetType();
			List<MethodBase> candidates = new List<MethodBase>();
			for (Type t = type; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && (target is Type ? m.IsStatic : true)) candidates.Add(m);
			MethodBase method = Select(candidates, args);
			if (method == null) throw new MissingMethodException(type.FullName, name);
			return Call(method, method.IsStatic ? null : target, args);
		}

		// Sets a field or property of any visibility (static ones when target is a Type). On a boxed
		// struct the box itself changes.
		public static object SetProperty(object target, string name, object value)
		{
			MemberInfo member = FindMember(target, name);
			if (member is FieldInfo f) f.SetValue(target is Type ? null : target, Coerce(value, f.FieldType));
			else if (member is PropertyInfo p) p.SetValue(target is Type ? null : target, Coerce(value, p.PropertyType));
			else throw new MissingMemberException(TypeName(target), name);
			return value;
		}

		// Element of target (or of its member name) at the given indices: arrays, lists, or the
		// type's indexer.
		public static object GetSlice(object target, string name, object[] args)
		{
			object value = string.IsNullOrEmpty(name) ? target : GetProperty(target, name);
			if (value is System.Array array)
			{
				int[] indices = new int[args.Length];
				for (int i = 0; i < args.Length; i++) indices[i] = UnboxInt32(args[i]);
				return array.GetValue(indices);
			}
			if (value is IList list && args.Length == 1) return list[UnboxInt32(args[0])];
			return Invoke(value, "get_Item", args);
		}

		// Converts numbers between numeric types (floating to integral truncates), or uses a
		// conversion operator of either type; a value that already fits is returned as it is.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (IsNumeric(value.GetType()) && IsNumeric(toType))
			{
				if (toType.IsEnum) return Enum.ToObject(toType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				if (IsFloating(value.GetType()) && !IsFloating(toType))
					value = Math.Truncate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
			}
			MethodInfo conversion = Conversion(value, toType, true);
			if (conversion != null) return conversion.Invoke(null, new object[] { value });
			throw new InvalidCastException("Cannot convert " + TypeName(value) + " to " + toType.FullName);
		}

		public static int UnboxInt32(object value)
		{
			return (int)Coerce(value, typeof(int));
		}

		// ---- helpers shared with UnityScript.Lang.UnityRuntimeServices ----

		internal static readonly object NoResult = new object();

		internal static object GetProperty(object target, string name)
		{
			MemberInfo member = FindMember(target, name);
			if (member is FieldInfo f) return f.GetValue(target is Type ? null : target);
			if (member is PropertyInfo p) return p.GetValue(target is Type ? null : target);
			throw new MissingMemberException(TypeName(target), name);
		}

		static MemberInfo FindMember(object target, string name)
		{
			if (target == null) throw new NullReferenceException("Member '" + name + "' of null");
			for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null && (f.IsStatic || !(target is Type))) return f;
				PropertyInfo p = t.GetProperty(name, Declared);
				if (p != null && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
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
					case "op_Division": r = x / y; break;
					case "op_Modulus": r = x % y; break;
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
				case "op_Division": v = i / j; break;
				case "op_Modulus": v = i % j; break;
				default: return Compare(op, i.CompareTo(j), false);
			}
			return result == TypeCode.Int64 ? (object)v : (object)checked((int)v);
		}

		static object Compare(string op, int order, bool nan)
		{
			switch (op)
			{
				case "op_Equality": return !nan && order == 0;
				case "op_Inequality": return nan || order != 0;
				case "op_LessThan": return !nan && order < 0;
				case "op_LessThanOrEqual": return !nan && order <= 0;
				case "op_GreaterThan": return !nan && order > 0;
				case "op_GreaterThanOrEqual": return !nan && order >= 0;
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
				List<MethodBase> candidates = new List<MethodBase>();
				foreach (MethodInfo m in side.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
					if (m.Name == op) candidates.Add(m);
				MethodBase method = Select(candidates, args);
				if (method != null) return Call(method, null, args);
			}
			return NoResult;
		}

		// A conversion operator (op_Implicit, or op_Explicit too when allowed) from value's type to toType.
		static MethodInfo Conversion(object value, Type toType, bool allowExplicit)
		{
			foreach (Type t in new[] { value.GetType(), toType })
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
					if ((m.Name == "op_Implicit" || allowExplicit && m.Name == "op_Explicit") && toType.IsAssignableFrom(m.ReturnType)
						&& m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
						return m;
			return null;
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

		static object Call(MethodBase method, object target, object[] args)
		{
			ParameterInfo[] ps = method.GetParameters();
			object[] coerced = new object[args.Length];
			for (int i = 0; i < args.Length; i++) coerced[i] = Coerce(args[i], ps[i].ParameterType);
			return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, coerced, null);
		}
	}
}
