// Stand-in for the Unity engine's legacy Animation: clips given by the host, states with time,
// speed and length, Play / CrossFade / Blend / PlayQueued / Stop, clip events sent as messages
// when the clip's time passes them, and the next queued clip started when one ends.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
	public enum QueueMode { CompleteOthers }

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public SendMessageOptions messageOptions { get; set; }
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		internal WrapMode wrap;
		public float length { get; }
		internal AnimationClip(string name, float length, WrapMode wrap = WrapMode.Default) { this.name = name; this.length = length; this.wrap = wrap; }
		public void AddEvent(AnimationEvent evt) => events.Add(evt);
	}

	public class AnimationState
	{
		internal bool playing;
		internal WrapMode wrap;
		internal string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		List<AnimationState> queue = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>Host side: gives the animation a clip, as the model's import does.</summary>
		internal void AddClip(AnimationClip c)
		{
			states[c.name] = new AnimationState { name = c.name, clip = c, wrap = c.wrap };
			if (clip == null) clip = c;
		}
		internal IEnumerable<string> Playing => states.Values.Where(s => s.playing).Select(s => s.name);
		internal override void OnCloned()
		{
			base.OnCloned();
			states = states.Values.ToDictionary(s => s.name, s => new AnimationState { name = s.name, clip = s.clip, wrap = s.wrap, speed = s.speed });
			queue = new List<AnimationState>();
		}

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;
		public AnimationClip GetClip(string name) => this[name]?.clip;

		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states.Values) o.playing = false;
			queue.Clear();
			s.time = 0f;
			s.playing = true;
			return true;
		}
		/// <summary>
		/// CrossFade here just calls Play: the new clip starts at full weight at once and every
		/// other state stops, whereas Unity fades it in over fadeLength while the others fade out.
		/// </summary>
		public void CrossFade(string name, float fadeLength) => Play(name);
		/// <summary>
		/// Blend here ignores targetWeight and fadeLength and only starts the state from time zero
		/// if it is not already playing; Unity instead moves the state's weight toward targetWeight
		/// over fadeLength, leaving other states playing.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (s != null && !s.playing) { s.time = 0f; s.playing = true; }
		}
		public AnimationState PlayQueued(string name) => PlayQueued(name, QueueMode.CompleteOthers);
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return null;
			if (!states.Values.Any(o => o.playing)) Play(name);
			else queue.Add(s);
			return s;
		}
		public void Stop()
		{
			foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0f; }
			queue.Clear();
		}

		internal override void EngineUpdate()
		{
			foreach (AnimationState s in states.Values.Where(s => s.playing).ToList())
			{
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				bool loop = (s.wrap != WrapMode.Default ? s.wrap : wrapMode) == WrapMode.Loop;
				Fire(s, from, System.Math.Min(s.time, s.length));
				if (s.time < s.length) continue;
				if (loop && s.length > 0)
				{
					while (s.time >= s.length) { s.time -= s.length; Fire(s, -1f, s.time); }
					continue;
				}
				s.playing = false;
				s.time = 0f;
				if (queue.Count > 0 && !states.Values.Any(o => o.playing))
				{
					AnimationState next = queue[0];
					queue.RemoveAt(0);
					next.time = 0f;
					next.playing = true;
				}
			}
		}

		/// <summary>
		/// Clip events go to every script on this object by name, and their messageOptions are
		/// never read.
		/// </summary>
		void Fire(AnimationState s, float from, float to)
		{
			foreach (AnimationEvent e in s.clip.events.ToList())
				if (e.time > from && e.time <= to) Engine.Broadcast(gameObject, e.functionName);
		}
	}
}
