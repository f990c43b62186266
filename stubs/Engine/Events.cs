// Stand-in for the engine's serialised UI events (UnityEngine.Events): the calls a scene wires
// from a widget to a public method, fired when the player uses the widget.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		/// <summary>The fixed argument; with none the widget's own value is passed.</summary>
		public object[] arguments;
	}

	[Serializable]
	public class UnityEvent
	{
		public List<PersistentCall> calls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
			calls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

		public void Invoke(object value = null)
		{
			foreach (PersistentCall c in calls.ToArray())
			{
				if (!c.target) continue;
				object[] oArgs = c.arguments.Length > 0 ? c.arguments : new[] { value };
				MethodInfo m = null;
				foreach (MethodInfo mi in c.target.GetType().GetMethods())
					if (mi.Name == c.methodName && (mi.GetParameters().Length == oArgs.Length || mi.GetParameters().Length == 0)) { m = mi; break; }
				if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
				ParameterInfo[] oParams = m.GetParameters();
				object[] oCall = new object[oParams.Length];
				for (int i = 0; i < oParams.Length; i++)
					oCall[i] = oParams[i].ParameterType.IsEnum ? Enum.ToObject(oParams[i].ParameterType, oArgs[i]) : Convert.ChangeType(oArgs[i], oParams[i].ParameterType);
				try { m.Invoke(c.target, oCall); }
				catch (TargetInvocationException ex) { Stubs.Engine.Report(ex.InnerException); }
			}
		}
	}
}
