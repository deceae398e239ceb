// Stand-in for NGUI's EventDelegate: a serializable callback (target MonoBehaviour, method name, parameters) run by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Runs a method found by name on a target MonoBehaviour through reflection, with a parameter list
/// sized to that method on first read. Unlike NGUI's EventDelegate, it has no one-shot flag and no
/// plain C# callback form, so the static Execute runs every non-null entry and removes none.
/// </summary>
[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);
		object mValue;

		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return obj;
				FieldInfo fi = obj.GetType().GetField(this.field, Flags);
				if (fi != null) return fi.GetValue(obj);
				PropertyInfo pi = obj.GetType().GetProperty(this.field, Flags);
				return pi != null ? pi.GetValue(obj, null) : null;
			}
			set { mValue = value; }
		}
	}

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public MonoBehaviour target;
	public string methodName;
	Parameter[] mParameters;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	// Sized to the method's parameter count on first use (null for a method without parameters).
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo mi = FindMethod();
				ParameterInfo[] ps = mi != null ? mi.GetParameters() : null;
				if (ps != null && ps.Length > 0)
				{
					mParameters = new Parameter[ps.Length];
					for (int i = 0; i < ps.Length; i++)
					{
						mParameters[i] = new Parameter();
						mParameters[i].expectedType = ps[i].ParameterType;
					}
				}
			}
			return mParameters;
		}
	}

	MethodInfo FindMethod()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return null;
		int count = mParameters != null ? mParameters.Length : 0;
		MethodInfo first = null;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				if (m.GetParameters().Length == count) return m;
				if (first == null) first = m;
			}
		}
		return first;
	}

	// Runs the method on the target; a missing parameter value gives the parameter's default.
	public bool Execute()
	{
		MethodInfo mi = FindMethod();
		if (mi == null)
		{
			if (target != null) Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName);
			return false;
		}
		ParameterInfo[] ps = mi.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			object v = mParameters != null && i < mParameters.Length && mParameters[i] != null ? mParameters[i].value : null;
			if (v == null && ps[i].HasDefaultValue) v = ps[i].DefaultValue;
			else if (v == null && ps[i].ParameterType.IsValueType) v = Activator.CreateInstance(ps[i].ParameterType);
			args[i] = v;
		}
		try { mi.Invoke(target, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	public override bool Equals(object obj)
	{
		EventDelegate d = obj as EventDelegate;
		return d != null && d.target == target && d.methodName == methodName;
	}

	public override int GetHashCode()
	{
		return methodName != null ? methodName.GetHashCode() : 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	// Appends a copy (same target, method and parameters) unless an equal delegate is already in the list.
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list)
			if (ev.Equals(d)) return;
		EventDelegate copy = new EventDelegate(ev.target, ev.methodName);
		copy.mParameters = ev.mParameters;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
