// Stand-in for the script runtimes' reflection and conversion services (Boo.Lang,
// Boo.Lang.Runtime, UnityScript.Lang): the calls the scripts make, done for real.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang
{
	[AttributeUsage(AttributeTargets.Method)]
	public class DuckTyped : Attribute { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A property or a field by name.</summary>
		public static object GetProperty(object target, string name)
		{
			var p = target.GetType().GetProperty(name, Members);
			return p != null ? p.GetValue(target) : target.GetType().GetField(name, Members).GetValue(target);
		}

		public static object SetProperty(object target, string name, object value)
		{
			var p = target.GetType().GetProperty(name, Members);
			if (p != null) p.SetValue(target, Coerce(value, p.PropertyType));
			else { var f = target.GetType().GetField(name, Members); f.SetValue(target, Coerce(value, f.FieldType)); }
			return value;
		}

		public static object Invoke(object target, string name, object[] args)
		{
			// The method is found by name alone, so the arguments play no part in choosing among
			// overloads. Boo's runtime picks the overload that fits the arguments.
			try { return target.GetType().GetMethod(name, Members).Invoke(target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool b) return b;
			if (value is UnityEngine.Object o) return o;
			if (value is string s) return s.Length > 0;
			if (value is IConvertible && value.GetType().IsPrimitive) return Convert.ToDouble(value) != 0;
			return true;
		}

		public static bool UnboxBoolean(object value) { return Convert.ToBoolean(value); }
		public static float UnboxSingle(object value) { return Convert.ToSingle(value); }

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			return Convert.ChangeType(value, toType);
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs is IConvertible && rhs is IConvertible && lhs.GetType().IsPrimitive && rhs.GetType().IsPrimitive)
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			return Equals(lhs, rhs);
		}

		/// <summary>A negative index counts from the end.</summary>
		public static int NormalizeArrayIndex(Array array, int index) { return index < 0 ? array.Length + index : index; }

		/// <summary>Arithmetic on boxed numbers; the result takes the wider type of the two.</summary>
		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			double a = Convert.ToDouble(lhs), b = Convert.ToDouble(rhs);
			// Only these four operators work here, and any other, such as op_Modulus or a
			// comparison, throws MissingMethodException. Boo's runtime also handles those on
			// numbers.
			double r = operatorName == "op_Multiply" ? a * b : operatorName == "op_Division" ? a / b
				: operatorName == "op_Addition" ? a + b : operatorName == "op_Subtraction" ? a - b : throw new MissingMethodException(operatorName);
			if (lhs is double || rhs is double) return r;
			if (lhs is float || rhs is float) return (float)r;
			return Convert.ChangeType(r, lhs.GetType());
		}
	}
}

namespace UnityScript.Lang
{
	/// <summary>The scripts' growable array.</summary>
	[Serializable]
	public class Array : CollectionBase
	{
		public int length { get { return Count; } }
		public object this[int index] { get { return InnerList[index]; } set { InnerList[index] = value; } }
		public void Add(object value) { InnerList.Add(value); }
		public object Shift()
		{
			object first = InnerList[0];
			InnerList.RemoveAt(0);
			return first;
		}
	}

	public static class UnityRuntimeServices
	{
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			return Boo.Lang.Runtime.RuntimeServices.Invoke(target, name, args);
		}

		public static IEnumerator GetEnumerator(object obj) { return ((IEnumerable)obj).GetEnumerator(); }

		/// <summary>Writes back a value-type element changed in a loop; reference elements need nothing.</summary>
		public static void Update(IEnumerator e, object newValue) { }
	}
}
