// Stand-in for the Unity engine: the host's part, which the example and the tests drive in the
// engine's place: one scene, its frames and clock, the routines, and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<IEnumerator, float>> routines = new List<KeyValuePair<IEnumerator, float>>();
		static float clock;

		/// <summary>
		/// Empties the scene, its routines and its clock.
		/// </summary>
		public static void Clear()
		{
			objects.Clear();
			routines.Clear();
			clock = 0;
		}

		/// <summary>
		/// Calls Start once on each enabled MonoBehaviour of an active object, then moves the clock on
		/// and resumes, once each, the routines whose wait is over.
		/// </summary>
		public static void PlayFrame(float seconds)
		{
			foreach (GameObject gameObject in objects.ToArray())
			{
				foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					if (!gameObject.activeInHierarchy || !script.enabled || script.started)
						continue;
					script.started = true;
					MethodInfo start = script.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
					IEnumerator routine = start == null ? null : start.Invoke(script, null) as IEnumerator;
					if (routine != null)
						Run(routine);
				}
			}

			clock += seconds;
			foreach (KeyValuePair<IEnumerator, float> routine in routines.ToArray())
			{
				if (routine.Value <= clock)
				{
					routines.Remove(routine);
					Run(routine.Key);
				}
			}
		}

		/// <summary>
		/// Runs a routine up to its next yield; a WaitForSeconds sets when it resumes, anything else
		/// resumes it at the next frame.
		/// </summary>
		internal static void Run(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add(new KeyValuePair<IEnumerator, float>(routine, clock + (wait == null ? 0 : wait.seconds)));
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine(message);
		}
	}
}
