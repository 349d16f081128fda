// Stand-in for Unity's animation, particle and 2D physics classes (Animator, AnimationCurve,
// ParticleSystem, Rigidbody2D, Collider2D, Physics2D) (engine not in the project): they keep the
// state set on them and let time run; no clip is sampled, no particle drawn, no body simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object {}

	public struct AnimatorStateInfo
	{
		internal int mFullPath, mShort;
		internal float mNormalized, mLength, mSpeed;
		internal bool mLoop;
		public int fullPathHash { get { return mFullPath; } }
		public int shortNameHash { get { return mShort; } }
		public int nameHash { get { return mFullPath; } }
		public float normalizedTime { get { return mNormalized; } }
		public float length { get { return mLength; } }
		public float speed { get { return mSpeed; } }
		/// <summary>
		/// Always 1 in this stub, where Unity takes the value from the state's speed multiplier
		/// parameter when one is set.
		/// </summary>
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return mLoop; } }
		/// <summary>
		/// tagHash is always 0 and IsTag always false in this stub, unlike Unity, which gives the
		/// hash of the state's tag and matches it.
		/// </summary>
		public int tagHash { get { return 0; } }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == mFullPath || h == mShort; }
		public bool IsTag(string tag) { return false; }
	}


	/// <summary>
	/// Keeps the state played on each layer and its normalized time. A state's clip is not known, so
	/// every state lasts one second and does not loop; time runs while the animator is active and enabled.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>Seconds a state lasts.</summary>
		public const float StateLength = 1f;

		// Lists rather than dictionaries, so that Instantiate copies them instead of sharing them.
		readonly List<AnimatorStateInfo> mLayers = new List<AnimatorStateInfo>();
		readonly List<KeyValuePair<int, object>> mParams = new List<KeyValuePair<int, object>>();
		float mSpeed = 1f, mLastTime = -1f;

		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		public bool keepAnimatorControllerStateOnDisable;
		public float speed { get { Sync(); return mSpeed; } set { Sync(); mSpeed = value; } }
		public bool isInitialized { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return Math.Max(1, mLayers.Count); } }

		/// <summary>A stable hash of the name (FNV-1a); the same name always gives the same hash.</summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (var c in name ?? string.Empty) { h ^= c; h *= 16777619; }
			return (int)h;
		}

		/// <summary>Moves every layer on by the time passed since the last look.</summary>
		void Sync()
		{
			float now = Time.time;
			if (mLastTime >= 0 && now > mLastTime && isActiveAndEnabled) Advance(now - mLastTime);
			mLastTime = now;
		}
		void Advance(float dt)
		{
			for (int layer = 0; layer < mLayers.Count; layer++)
			{
				var s = mLayers[layer];
				if (s.mLength > 0) s.mNormalized += dt * mSpeed * s.mSpeed / s.mLength;
				mLayers[layer] = s;
			}
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			PlayState(StringToHash("Base Layer." + stateName), StringToHash(stateName), layer, normalizedTime);
		}
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			var old = GetLayer(layer < 0 ? 0 : layer);
			// A hash that names the state playing keeps both of its names.
			if (old.mFullPath != 0 && (old.mFullPath == stateNameHash || old.mShort == stateNameHash))
				PlayState(old.mFullPath, old.mShort, layer, normalizedTime);
			else
				PlayState(stateNameHash, stateNameHash, layer, normalizedTime);
		}
		/// <summary>
		/// Jumps to the state at once, at normalized time 0, where Unity blends into it over
		/// normalizedTransitionDuration; so the next-state info is always the default and
		/// IsInTransition is always false here.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) { Play(stateHashName, -1, 0f); }

		/// <summary>Without a time (-infinity) a state already playing goes on and another starts at 0.</summary>
		void PlayState(int fullPath, int shortName, int layer, float normalizedTime)
		{
			Sync();
			int l = layer < 0 ? 0 : layer;
			var s = GetLayer(l);
			if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = s.mFullPath == fullPath ? s.mNormalized : 0f;
			while (mLayers.Count <= l) mLayers.Add(default(AnimatorStateInfo));
			mLayers[l] = new AnimatorStateInfo { mFullPath = fullPath, mShort = shortName, mNormalized = normalizedTime, mLength = StateLength, mSpeed = 1f };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			return GetLayer(layerIndex);
		}
		AnimatorStateInfo GetLayer(int layer) { return layer >= 0 && layer < mLayers.Count ? mLayers[layer] : default(AnimatorStateInfo); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
		public bool IsInTransition(int layerIndex) { return false; }
		/// <summary>
		/// Every state counts as present in this stub, where Unity returns false for a hash the
		/// layer does not have.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return true; }

		/// <summary>Steps the animator by deltaTime at once (as Unity's manual update does).</summary>
		public void Update(float deltaTime)
		{
			Sync();
			Advance(deltaTime);
		}
		public void Rebind() { mLayers.Clear(); mParams.Clear(); }

		T Param<T>(int id) { var v = mParams.FirstOrDefault(p => p.Key == id).Value; return v is T ? (T)v : default(T); }
		void SetParam(int id, object value) { mParams.RemoveAll(p => p.Key == id); mParams.Add(new KeyValuePair<int, object>(id, value)); }
		public void SetTrigger(string name) { SetParam(StringToHash(name), true); }
		public void SetTrigger(int id) { SetParam(id, true); }
		public void ResetTrigger(string name) { SetParam(StringToHash(name), false); }
		public void ResetTrigger(int id) { SetParam(id, false); }
		public void SetBool(string name, bool value) { SetParam(StringToHash(name), value); }
		public void SetBool(int id, bool value) { SetParam(id, value); }
		public bool GetBool(string name) { return Param<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Param<bool>(id); }
		public void SetInteger(string name, int value) { SetParam(StringToHash(name), value); }
		public void SetInteger(int id, int value) { SetParam(id, value); }
		public int GetInteger(string name) { return Param<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Param<int>(id); }
		public void SetFloat(string name, float value) { SetParam(StringToHash(name), value); }
		public void SetFloat(int id, float value) { SetParam(id, value); }
		public float GetFloat(string name) { return Param<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Param<float>(id); }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>Evaluates linearly between keys, clamped at the ends.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		public AnimationCurve() : this(new Keyframe[0]) {}
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			var list = keys.ToList();
			list.Add(key);
			keys = list.OrderBy(k => k.time).ToArray();
			return Array.IndexOf(keys, key);
		}
		/// <summary>
		/// Tangents are ignored here, where Unity interpolates between keys with them; for example,
		/// keys (0,0) and (2,4) evaluated at 0.5 give a fraction of 0.5/2 = 0.25, so the result is
		/// 1.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					var a = keys[i - 1]; var b = keys[i];
					return b.time == a.time ? b.value : Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
				}
			}
			return keys[keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
		/// <summary>
		/// Gives a straight line in this stub, where Unity's ease-in-out curve starts and ends
		/// flat.
		/// </summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return Linear(timeStart, valueStart, timeEnd, valueEnd); }
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }
	}

	/// <summary>
	/// Keeps play state and module values. A system that doesn't loop stops playing once its duration
	/// has passed.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule
		{
			readonly ParticleSystem mSystem;
			internal MainModule(ParticleSystem system) { mSystem = system; }
			public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
			public bool loop { get { return mSystem.mLoop; } set { mSystem.mLoop = value; } }
			public bool playOnAwake { get { return mSystem.mPlayOnAwake; } set { mSystem.mPlayOnAwake = value; } }
			public MinMaxCurve startSize { get { return mSystem.mStartSize; } set { mSystem.mStartSize = value; } }
			public MinMaxCurve startLifetime { get { return mSystem.mStartLifetime; } set { mSystem.mStartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return mSystem.mStartSpeed; } set { mSystem.mStartSpeed = value; } }
			public MinMaxCurve startDelay { get { return mSystem.mStartDelay; } set { mSystem.mStartDelay = value; } }
			public MinMaxGradient startColor { get { return mSystem.mStartColor; } set { mSystem.mStartColor = value; } }
			public float simulationSpeed { get { return mSystem.mSimulationSpeed; } set { mSystem.mSimulationSpeed = value; } }
			public int maxParticles { get { return mSystem.mMaxParticles; } set { mSystem.mMaxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem mSystem;
			internal EmissionModule(ParticleSystem system) { mSystem = system; }
			public bool enabled { get { return mSystem.mEmission; } set { mSystem.mEmission = value; } }
			public MinMaxCurve rateOverTime { get { return mSystem.mRate; } set { mSystem.mRate = value; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem mSystem;
			internal ShapeModule(ParticleSystem system) { mSystem = system; }
			public bool enabled { get { return mSystem.mShapeEnabled; } set { mSystem.mShapeEnabled = value; } }
			public Vector3 scale { get { return mSystem.mShapeScale; } set { mSystem.mShapeScale = value; } }
			public Vector3 position { get { return mSystem.mShapePosition; } set { mSystem.mShapePosition = value; } }
			public float radius { get { return mSystem.mShapeRadius; } set { mSystem.mShapeRadius = value; } }
		}

		Vector3 mShapeScale = Vector3.one, mShapePosition;
		float mShapeRadius = 1f;
		bool mShapeEnabled = true;
		float mDuration = 5f, mSimulationSpeed = 1f, mPlayStart;
		bool mLoop = true, mPlayOnAwake = true, mEmission = true, mPlaying, mPaused;
		MinMaxCurve mStartSize = 1f, mStartLifetime = 5f, mStartSpeed = 5f, mStartDelay = 0f, mRate = 10f;
		MinMaxGradient mStartColor = Color.white;
		int mMaxParticles = 1000;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public float startSize { get { return mStartSize.constant; } set { mStartSize = value; } }
		public float startLifetime { get { return mStartLifetime.constant; } set { mStartLifetime = value; } }
		public float startSpeed { get { return mStartSpeed.constant; } set { mStartSpeed = value; } }
		public Color startColor { get { return mStartColor.color; } set { mStartColor = value; } }
		public bool loop { get { return mLoop; } set { mLoop = value; } }
		public float duration { get { return mDuration; } }
		public float playbackSpeed { get { return mSimulationSpeed; } set { mSimulationSpeed = value; } }
		/// <summary>
		/// Always 0, and Clear, Simulate and Emit do nothing: no particle exists in this stub,
		/// while Unity's Simulate advances the system and Emit spawns particles.
		/// </summary>
		public int particleCount { get { return 0; } }
		public float time { get { return isPlaying ? Mathf.Repeat((Time.time - mPlayStart) * mSimulationSpeed, mDuration) : 0f; } }

		public bool isPlaying {
			get {
				if (mPlaying && !mPaused && !mLoop && (Time.time - mPlayStart) * mSimulationSpeed >= mDuration + mStartDelay.constant + mStartLifetime.constant) mPlaying = false;
				return mPlaying && !mPaused;
			}
		}
		public bool isPaused { get { return mPaused; } }
		public bool isStopped { get { return !isPlaying && !mPaused; } }
		public bool isEmitting { get { return isPlaying && mEmission; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { if (!p.mPaused) p.mPlayStart = Time.time; p.mPlaying = true; p.mPaused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.mPlaying = false; p.mPaused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p.mPlaying) p.mPaused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) {}
		public void Simulate(float t) {}
		public void Emit(int count) {}
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(p => p.isPlaying); }
	}

	public class ParticleSystemRenderer : Renderer {}

	/// <summary>Keeps velocity; forces change it as Unity would over one step (mass 1 unless set). No motion is simulated.</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float gravityScale = 1f;
		public float drag, angularDrag = 0.05f;
		public bool isKinematic;
		public bool simulated = true;
		public bool freezeRotation;
		public Vector2 position { get { return transform.position; } set { transform.position = value; } }
		public float rotation;
		/// <summary>
		/// Changes velocity at once by force / mass × fixedDeltaTime, where Unity applies the force
		/// during the next physics step; for example, force (10,0) on mass 2 with a step of 0.02
		/// adds (0.1,0).
		/// </summary>
		public void AddForce(Vector2 force)
		{
			if (isKinematic || mass <= 0) return;
			velocity += force / mass * Time.fixedDeltaTime;
		}
		/// <summary>
		/// Moves the transform at once in this stub, where Unity moves the body during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector2 position) { this.position = position; }
		public void Sleep() {}
		public void WakeUp() {}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		/// <summary>
		/// Always false here, where Unity tests the point against the collider's shape.
		/// </summary>
		public bool OverlapPoint(Vector2 point) { return false; }
	}

	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public struct RaycastHit2D
	{
		public Vector2 point, normal, centroid;
		public float distance, fraction;
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	/// <summary>No physics world: a raycast hits nothing.</summary>
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return default(RaycastHit2D); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return default(RaycastHit2D); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return default(RaycastHit2D); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit2D[0]; }
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return null; }
	}
}
