// Stand-in for the engine: sound, animation and rendering components. They keep their state and
// time (a clip plays for its length), but no sound is heard and nothing is drawn; clips,
// materials, textures and fonts are named placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class Texture : Object { }

	public class Font : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		internal Renderer instanceOf;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float rolloffFactor = 1;
		float playedAt = float.NegativeInfinity;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			AudioSource a = (AudioSource)source;
			clip = a.clip;
			volume = a.volume;
			rolloffFactor = a.rolloffFactor;
		}

		public void Play() => playedAt = Time.time;

		/// <summary>True for the clip's length after Play.</summary>
		public bool isPlaying => clip != null && Time.time < playedAt + clip.length;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AnimationState
	{
		internal string name;
		public AnimationClip clip;
		public float speed = 1;
		public WrapMode wrapMode = WrapMode.Once;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState current;
		float startedAt;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			foreach (AnimationState s in ((Animation)source).states.Values)
				states[s.name] = new AnimationState { name = s.name, clip = s.clip, speed = s.speed, wrapMode = s.wrapMode };
		}

		internal void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { name = newName, clip = clip };

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

		/// <summary>A Once clip has run out after its length divided by its speed.</summary>
		public bool isPlaying => current != null && (current.wrapMode == WrapMode.Loop || (Time.time - startedAt) * current.speed < current.clip.length);

		bool IsPlaying(string name) => isPlaying && current.name == name;

		/// <summary>There is no blending here: the clip starts at once unless it is already playing.</summary>
		public void CrossFade(string name, float fadeLength)
		{
			if (IsPlaying(name))
				return;
			current = this[name];
			startedAt = Time.time;
		}

		public void Stop() => current = null;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			enabled = ((Renderer)source).enabled;
			shared = ((Renderer)source).shared;
		}

		/// <summary>Gives this renderer its own copy, named "name (Instance)", on first use.</summary>
		public Material material
		{
			get
			{
				if (shared != null && shared.instanceOf != this)
					shared = new Material { name = shared.name + " (Instance)", color = shared.color, instanceOf = this };
				return shared;
			}
			set => shared = value;
		}

		public Material[] materials => new[] { material };
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 5;
	}

	public class ParticleEmitter : Component
	{
		internal int emitted;

		public void Emit(int count) => emitted += count;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;

		internal override void CopyFrom(Component source, Func<object, object> remap) => text = ((TextMesh)source).text;
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;

		internal override void CopyFrom(Component source, Func<object, object> remap) => text = ((GUIText)source).text;
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			pixelInset = ((GUITexture)source).pixelInset;
		}
	}
}
