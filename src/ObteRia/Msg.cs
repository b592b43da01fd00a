using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
	public delegate void MsgDelegate0();
	public delegate void MsgDelegate1(object param);

	/// <summary>
	/// Synchronous message bus with a global channel and one channel per GameObject.
	/// A call reaches MsgDelegate0 listeners without a parameter and MsgDelegate1 listeners with it.
	/// </summary>
	public static class Msg
	{
		static Dictionary<string, List<Delegate>> _global;
		static Dictionary<object, Dictionary<string, List<Delegate>>> _targets;

		static Dictionary<string, List<Delegate>> Global
		{
			get { return _global ?? (_global = new Dictionary<string, List<Delegate>>()); }
		}

		public static void AddListener(string message, MsgDelegate0 handler) { Add(Global, message, handler); }
		public static void AddListener(string message, MsgDelegate1 handler) { Add(Global, message, handler); }
		public static void AddListener(GameObject target, string message, MsgDelegate0 handler) { Add(Channel(target, true), message, handler); }
		public static void AddListener(GameObject target, string message, MsgDelegate1 handler) { Add(Channel(target, true), message, handler); }

		public static void RemoveListener(string message, MsgDelegate0 handler) { Remove(Global, message, handler); }
		public static void RemoveListener(string message, MsgDelegate1 handler) { Remove(Global, message, handler); }
		public static void RemoveListener(GameObject target, string message, MsgDelegate0 handler) { Remove(target, message, handler); }
		public static void RemoveListener(GameObject target, string message, MsgDelegate1 handler) { Remove(target, message, handler); }

		/// <summary>
		/// Sends a global message.
		/// </summary>
		public static void Call(string message, object param = null)
		{
			Dispatch(Global, message, param);
		}

		/// <summary>
		/// Sends a message to the listeners registered on target.
		/// </summary>
		public static void Call(GameObject target, string message, object param = null)
		{
			Dispatch(Channel(target, false), message, param);
		}

		static Dictionary<string, List<Delegate>> Channel(GameObject target, bool create)
		{
			Dictionary<string, List<Delegate>> channel = null;
			if ((object)target == null)
				return null;
			// GameObjects are keyed by reference, so a destroyed object never matches another one.
			if (_targets == null)
				_targets = new Dictionary<object, Dictionary<string, List<Delegate>>>(ReferenceEqualityComparer.Instance);
			if (!_targets.TryGetValue(target, out channel) && create)
			{
				channel = new Dictionary<string, List<Delegate>>();
				_targets.Add(target, channel);
			}
			return channel;
		}

		static void Add(Dictionary<string, List<Delegate>> channel, string message, Delegate handler)
		{
			List<Delegate> list;
			if (!channel.TryGetValue(message, out list))
			{
				list = new List<Delegate>();
				channel.Add(message, list);
			}
			list.Add(handler);
		}

		static void Remove(Dictionary<string, List<Delegate>> channel, string message, Delegate handler)
		{
			List<Delegate> list;
			// Delegates compare by target and method, so a new delegate of the same method removes the old one.
			if (channel != null && channel.TryGetValue(message, out list))
			{
				list.Remove(handler);
				if (list.Count == 0)
					channel.Remove(message);
			}
		}

		static void Remove(GameObject target, string message, Delegate handler)
		{
			Dictionary<string, List<Delegate>> channel = Channel(target, false);
			Remove(channel, message, handler);
			// A GameObject without listeners leaves the table.
			if (channel != null && channel.Count == 0)
				_targets.Remove(target);
		}

		static void Dispatch(Dictionary<string, List<Delegate>> channel, string message, object param)
		{
			List<Delegate> list;
			if (channel == null || !channel.TryGetValue(message, out list) || list.Count == 0)
				return;
			// Handlers may add or remove listeners while the message runs: iterate over a snapshot.
			foreach (Delegate d in list.ToArray())
			{
				MsgDelegate0 d0 = d as MsgDelegate0;
				if (d0 != null)
					d0();
				else
					((MsgDelegate1)d)(param);
			}
		}
	}
}
